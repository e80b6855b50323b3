/*
 * Builds a multi-digit number picker. For each UIWrapContent in m_gridList it creates ten items
 * for the digits 0 to 9, and the UICenterOnChild on that grid selects one digit. The grids are
 * stored in m_digitList in list order, and Level combines the centered digit of each entry,
 * passing the entry's index as the order argument to GameUtility.Exp. Setting Level splits the
 * value back into one digit per grid and centers each grid on it. Whenever any grid finishes
 * centering, OnChangedNumber raises m_onChangedLevel with the recomputed Level.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Gameplay.Minigame
{
    class LevelSelectUIWidget : MonoBehaviour
    {
        [UnityEngine.SerializeField]
        private GameObject m_numberItemPrefab = null;

        [UnityEngine.SerializeField]
        private List<UIWrapContent> m_gridList = new List<UIWrapContent>();

        [UnityEngine.SerializeField]
        private string m_numberItemPrefix = "LvNum";

        private class NumberInfo
        {
            public NumberInfo(int i_num, GameObject i_obj)
            {
                this.Number = i_num;
                this.ItemObj = i_obj;
            }

            public int Number { get; private set; }
            public GameObject ItemObj { get; private set; }
        }

        private class DigitInfo
        {
            public DigitInfo(UICenterOnChild i_centerWidget, List<NumberInfo> i_numInfoList)
            {
                this.CenterWidget = i_centerWidget;
                // Copies the list, so the DigitInfo keeps its own list.
                this.NumInfoList = new List<NumberInfo>(i_numInfoList);
            }

            public UICenterOnChild CenterWidget { get; private set; }

            public List<NumberInfo> NumInfoList { get; private set; }
        }

        /// <summary>
        /// The index in this list is the digit order used by Level.
        /// </summary>
        private List<DigitInfo> m_digitList = new List<DigitInfo>();

        public event System.Action<int> m_onChangedLevel = (int level) => { };

        public int Level
        {
            get
            {
                int level = 0;

                for (int order = 0, loopMax = m_digitList.Count; order < loopMax; ++order)
                {
                    DigitInfo digitInfo = m_digitList[order];
                    Vallara.VallaraDebug.NullAssert(digitInfo.CenterWidget, "Not created CenterWidget!");

                    GameObject selectObj = digitInfo.CenterWidget.centeredObject;
                    // Only the ten items created for this grid are searched, so the lookup
                    // resolves the centered child to its digit value.
                    NumberInfo numInfo = digitInfo.NumInfoList.Find((NumberInfo num) => { return num.ItemObj == selectObj; });
                    Vallara.VallaraDebug.NullAssert(numInfo, "Not found Info! obj=" + selectObj);

                    // Each grid's digit is weighted by Exp(1, 10, order) and added into the total.
                    level += numInfo.Number * GameSystem.GameUtility.Exp(1, 10, order);
                }

                return level;
            }

            set
            {
                for (int order = 0, loopMax = m_digitList.Count; order < loopMax; ++order)
                {
                    // Taking the remainder at the next order's weight and then dividing by this
                    // order's weight isolates the digit for this grid. C#'s % keeps the dividend's
                    // sign, so a negative value can give a negative num.
                    int num = value % GameSystem.GameUtility.Exp(1, 10, order + 1);
                    num = num / GameSystem.GameUtility.Exp(1, 10, order);
                    
                    DigitInfo digitInfo = m_digitList[order];
                    NumberInfo numInfo = digitInfo.NumInfoList.Find((NumberInfo info) => { return info.Number == num; });
                    // When no item matches num, such as a negative digit, the method returns at
                    // once and leaves this grid and every later grid centered as before.
                    if (numInfo == null)
                    {
                        return;
                    }

                    Vallara.VallaraDebug.NullAssert(digitInfo.CenterWidget, "Not created CenterWidget!");
                    // Only starts centering; each grid that finishes raises m_onChangedLevel
                    // through OnChangedNumber, so one Level assignment can raise the event several
                    // times.
                    digitInfo.CenterWidget.CenterOn(numInfo.ItemObj.transform);
                }
            }
        }

        //--------------------------------------------

        private void Awake()
        {
            this.CreateNumberItems();
        }

        private void Start()
        {
        }

        private void Update()
        {
        }

        //--------------------------------------------

        private void CreateNumberItems()
        {
            m_digitList.Clear();

            Vallara.VallaraDebug.NullAssert(m_numberItemPrefab, "Not set m_betItemPrefab!");

            foreach (var grid in m_gridList)
            {
                System.Collections.Generic.List<NumberInfo> numInfoList = new System.Collections.Generic.List<NumberInfo>();

                // Exactly ten items per grid, one per decimal digit.
                for (int number = 0; number < 10; ++number)
                {
                    GameObject numObj = Instantiate(m_numberItemPrefab) as GameObject;
                    Vallara.VallaraDebug.NullAssert(numObj, "Not created numItem!");
                    GameSystem.GameUtility.AttachParentGameObject(ref numObj, grid.gameObject);
                    // The prefix counts down, so the alphabetic sort reverses digit order: 9
                    // becomes 01_Number_09 and sorts first, 0 becomes 10_Number_00 and sorts last,
                    // giving the sequence 9 down to 0.
                    numObj.name = (10 - number).ToString("D2") + "_Number_" + number.ToString("D2");

                    UISprite sprite = numObj.GetComponentInChildren<UISprite>();
                    Vallara.VallaraDebug.NullAssert(sprite, "Not found UISprite!");
                    sprite.spriteName = m_numberItemPrefix + number.ToString("D2");

                    numInfoList.Add(new NumberInfo(number, numObj));
                }

                // Must follow item creation, since it orders the children just added by name.
                grid.SortAlphabetically();

                UICenterOnChild centerWidget = grid.GetComponent<UICenterOnChild>();
                Vallara.VallaraDebug.NullAssert(centerWidget, "Not found centerWidget!");
                // Every grid shares the same handler, so a change to any single digit reports the
                // whole Level.
                centerWidget.onFinished = OnChangedNumber;

                DigitInfo digitInfo = new DigitInfo(centerWidget, numInfoList);
                m_digitList.Add(digitInfo);
            }
        }

        private void OnChangedNumber()
        {
            m_onChangedLevel(this.Level);
        }
    }
}
