using GameSystem;
using CutIn;

namespace UI
{
    /// <summary>
    /// フォースインサートパラメタ
    /// </summary>
    public class ForceEatCutInParam
    {
        /// <summary>
        /// フォースインサートパラメタコンストラクタ
        /// </summary>
        /// <param name="i_id">マンドラゴラID</param>
        /// <param name="i_count">失敗回数(餌付け成功フラグ)</param>
        public ForceEatCutInParam( int i_id, int i_count )
        {
            // Values are stored as given, with no range check. A negative count or an unknown ID
            // is kept unchanged.
            MandragoraID = i_id;
            FailCount = i_count;
        }

        /// <summary>
        /// マンドラゴラID
        /// </summary>
		public int MandragoraID { get; set; }

        /// <summary>
        /// 失敗回数もしくは餌付け成功フラグ
        /// </summary>
		public int FailCount { get; set; }
    }
}
