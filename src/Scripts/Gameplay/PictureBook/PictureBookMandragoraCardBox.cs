/*
 * Holds one page of catalogue cards. AddCard re-parents a card under the box's NGUI UIGrid and
 * lays the grid out again. ResetGrid returns the grid to the box's local origin.
 */
using UnityEngine;
using GameSystem;
using Vallara;

namespace Gameplay.PictureBook
{

    //-------------------------------------------------------------------------
    /// <summary>
    /// 図鑑カードの箱を表すクラス.
    /// </summary>
    //-------------------------------------------------------------------------
    internal class PictureBookMandragoraCardBox : MonoBehaviour
    {
        /// <summary>
        /// 起動.
        /// </summary>
        private void Awake()
        {
            VallaraDebug.NullAssert(m_grid, "Not set m_grid!");
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Start()
        {
        }

        /// <summary>
        /// カードを追加する
        /// </summary>
        public void AddCard(GameObject o_cardObj)
        {
            VallaraDebug.NullAssert(o_cardObj, "Not set o_cardObj!");
            VallaraDebug.NullAssert(m_grid, "Not set m_grid!");

            // 親を設定する.
            GameUtility.AttachParentGameObject(o_cardObj, m_grid.gameObject);
            // Laid out again after each card, so the grid arranges every child added so far.
            m_grid.Reposition();
        }

        /// <summary>
        /// グリッドの位置を戻す
        /// </summary>
        public void ResetGrid()
        {
            // Only the grid's position is reset; its children keep their layout.
            m_grid.transform.localPosition = Vector3.zero;
        }

        [SerializeField]
        private UIGrid m_grid;
    }
}
