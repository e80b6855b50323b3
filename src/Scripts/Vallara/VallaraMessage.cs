/*
 * Lists languages as ints: Japanese 0, English 1, French 2.
 */
namespace Vallara
{
    public enum ELanguage : int
    {
        Japanese,
        English,
        French,
    }
}
