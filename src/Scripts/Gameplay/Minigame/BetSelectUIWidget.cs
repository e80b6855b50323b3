/*
 * Builds a row of bet items under a UIGrid in Awake and maps between the child centered by the
 * grid's UICenterOnChild and an integer bet ID. Each item gets its creation index as its ID, a
 * name and a sprite name built from that index, and is kept in m_betList with its GameObject.
 * Reading SelectBetID looks up the centered object in that list, and writing it asks the centering
 * component to scroll to the matching item. When centering finishes, OnChangedBet raises
 * m_onChangedBetID with the resolved ID.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Gameplay.Minigame
{
    class BetSelectUIWidget : MonoBehaviour
    {
        [UnityEngine.SerializeField]
        private UIGrid m_grid = null;
        [UnityEngine.SerializeField]
        private GameObject m_betItemPrefab = null;

        [UnityEngine.SerializeField]
        private string m_betItemPrefix = string.Empty;
        [UnityEngine.SerializeField]
        private int m_betItemCount = 5;
        
        /// <summary>
        /// Taken from m_grid in Awake, so SelectBetID cannot be used before Awake has run.
        /// </summary>
        private UICenterOnChild m_centerWidget = null;

        private class BetInfo
        {
            public BetInfo(int i_id, GameObject i_obj)
            {
                this.ID = i_id;
                this.ItemObj = i_obj;
            }

            public int ID { get; private set; }
            public GameObject ItemObj { get; private set; }
        }

        /// <summary>
        /// Filled in creation order, so list index and ID match; CreateBetItems clears and refills
        /// it.
        /// </summary>
        private List<BetInfo> m_betList = new List<BetInfo>();

        /// <summary>
        /// Starts with an empty handler so it can be invoked without a null check.
        /// </summary>
        public event System.Action<int>   m_onChangedBetID = (int id) => { };

        public int SelectBetID      
        { 
            get
            {
                Vallara.VallaraDebug.NullAssert(m_centerWidget, "Not created m_centerWidget!");

                GameObject selectObj = m_centerWidget.centeredObject;
                // Matches by GameObject reference, so only children created by CreateBetItems
                // resolve to an ID.
                BetInfo betInfo = m_betList.Find((BetInfo info) => { return info.ItemObj == selectObj; });
                Vallara.VallaraDebug.NullAssert(betInfo, "Not found Info! obj=" + selectObj);
                return betInfo.ID;
            }

            set
            {
                BetInfo betInfo = m_betList.Find((BetInfo info) => { return info.ID == value; });
                // An ID with no item, such as a negative one or one at or above m_betItemCount, is
                // ignored and leaves the current selection as it is.
                if (betInfo == null)
                {
                    return;
                }

                Vallara.VallaraDebug.NullAssert(m_centerWidget, "Not created m_centerWidget!");
                // This only starts centering; the new ID is reported later through onFinished and
                // OnChangedBet.
                m_centerWidget.CenterOn(betInfo.ItemObj.transform);
            }
        }

        //--------------------------------------------

        private void Awake()
        {
            Vallara.VallaraDebug.NullAssert(m_grid, "Not created m_grid!");

            m_centerWidget = m_grid.GetComponent<UICenterOnChild>();
            // Plain assignment replaces any handler already set on onFinished.
            m_centerWidget.onFinished = OnChangedBet;

            this.CreateBetItems();
        }

        private void Start()
        {
        }

        private void Update()
        {
        }

        //--------------------------------------------

        private void CreateBetItems()
        {
            m_betList.Clear();

            Vallara.VallaraDebug.NullAssert(m_grid, "Not created m_grid!");
            Vallara.VallaraDebug.NullAssert(m_betItemPrefab, "Not set m_betItemPrefab!");

            for (int i = 0; i < m_betItemCount; ++i)
            {
                GameObject betObj = Instantiate(m_betItemPrefab) as GameObject;
                Vallara.VallaraDebug.NullAssert(betObj, "Not created betitem!");
                GameSystem.GameUtility.AttachParentGameObject(ref betObj, m_grid.gameObject);
                // The D2 padding keeps the names sorting in index order under the Alphabetic grid
                // sort, e.g. BetItem_02 before BetItem_10, which unpadded 2 and 10 would not.
                betObj.name = "BetItem_" + i.ToString("D2");

                UISprite sprite = betObj.GetComponentInChildren<UISprite>();
                Vallara.VallaraDebug.NullAssert(sprite, "Not found UISprite!");
                sprite.spriteName = m_betItemPrefix + i.ToString("D2");

                BetInfo betInfo = new BetInfo(i, betObj);
                m_betList.Add(betInfo);
            }

            // Children are laid out by name, so the visual order follows the ID order set up
            // above.
            m_grid.sorting = UIGrid.Sorting.Alphabetic;
            m_grid.Reposition();
        }

        private void OnChangedBet()
        {
            m_onChangedBetID(this.SelectBetID);
        }
    }
}
