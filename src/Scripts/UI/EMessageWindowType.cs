/*
 * Lists message window kinds as ints from Big (0) to Record_Cancel (15); values are implicit, so
 * order sets each number.
 */
namespace UI
{
    public enum EMessageWindowType : int
    {
        Big,
        Small,
        Terms,
        PrivacyPolicy,
        Question,
        SmallForStaff,
        Bomb,
        UpdateVersion,
        UpdateInformation,
        MinigameHint,
        MinigameAbort,
        MinigameResult,
        HamsterCounter,
        Record_Start,
        Record_Finish,
        Record_Cancel,
    }
}
