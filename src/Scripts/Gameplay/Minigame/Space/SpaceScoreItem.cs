/*
 * Collectable item that, once taken, reports its configured score to subscribers of m_onTakeScore.
 */
#region using

using UnityEngine;
using Vallara;

#endregion

namespace Gameplay.Minigame.Space {
    //============================================================
    // SpaceScoreItem

    // ドロップアイテムクラス.
    public class SpaceScoreItem : SpaceItem {

        /// <summary>
        /// アイテムを取得したときのデリゲート.
        /// </summary>
        public event System.Action<int>                   m_onTakeScore = delegate( int score ) {};

        [Header( "Score" )]
        [SerializeField, Range( 0f, 10000f )]
        private int                     m_score = 100;

        #region Protected

        /// <summary>
        /// アイテムを取得した時.
        /// </summary>
        protected override void TakeInternal() {
            // The base handling runs first, then the score event is raised. With no subscribers,
            // the empty default delegate takes the call.
            base.TakeInternal();

            // スコア + を呼び出す.
            m_onTakeScore( m_score );
        }
        
        #endregion
    }
}
