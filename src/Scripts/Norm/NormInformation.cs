/*
 * Holds one norm read from the norm table: its ID, its category, its bit index within that
 * category's flags, its display text, the points it gives and the count it needs. The constructor
 * sets every property, and the setters are private.
 */
namespace Norm
{
    /// <summary>
    /// ノルマ1つの情報
    /// </summary>
    internal class NormInformation
    {
        public NormInformation(string i_id, ENormCategory i_category, int i_index, string i_title, string i_description, int i_point, ulong i_target)
        {
            ID = i_id;
            Category = i_category;
            Index = i_index;
            Title = i_title;
            Description = i_description;
            Point = i_point;
            Target = i_target;
        }

        /// <summary> "種類_番号" </summary>
        public string ID { get; private set; }
        public ENormCategory Category { get; private set; }
        /// <summary> 種類毎のフラグのビット位置 </summary>
        public int Index { get; private set; }
        public string Title { get; private set; }
        public string Description { get; private set; }
        /// <summary> 達成で得るポイント </summary>
        public int Point { get; private set; }
        /// <summary> 達成に必要な回数 </summary>
        public ulong Target { get; private set; }
    }
}
