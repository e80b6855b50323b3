/*
 * Shows an unsigned count in a UILabel in one of two modes: a comma-grouped number followed by
 * SUFFIX_NUMBER_TEXT, or a message that CountMessageTable returns for that count. The Count and
 * TextType setters redraw only when their value changes, and both go through SetNumberText, which
 * writes the label through the Text property. Awake draws the starting state. Update moves to the
 * next mode in a cycle each time m_changeTimer reports it is over, and restarts the timer on every
 * switch.
 */
using GameSystem;
using Vallara;
using UnityEngine;

namespace Gameplay
{
    /// <summary>
    /// ハムスター数テキスト
    /// </summary>
    public class HamCountTextBox : MonoBehaviour
    {
        /// <summary>
        /// 表示文字列の種類
        /// </summary>
        public enum ETextType
        {
            Number = 0,
            Title,
        };


        /// <summary>
        /// 数値表示時の後ろにつく文字
        /// </summary>
        private const string SUFFIX_NUMBER_TEXT = " ひき";



        /// <summary>
        /// 表示する文字列の種類
        /// </summary>
        [Header("Parameter")]
        [SerializeField]
        private ETextType m_textType = ETextType.Number;
        /// <summary>
        /// 表示を表示文字列種類を変更する時間
        /// </summary>
        [SerializeField]
        private Timer m_changeTimer = new Timer();


        /// <summary>
        /// テキストボックス
        /// </summary>
        [SerializeField, Header("Reference")] 
        private UILabel m_label;

        /// <summary>
        /// カウント
        /// </summary>
        private ulong m_count = 0;


        /// <summary>
        /// 指定ハム数
        /// </summary>
        public ulong Count
        {
            get
            {
                return m_count;
            }
            set
            {
                // 値が変わっていなければ無視
                if (m_count == value)
                {
                    return;
                }

                m_count = value;

                // The current TextType is passed so that a count change keeps the mode that is
                // already showing.
                SetNumberText(value, TextType);
            }
        }

        /// <summary>
        /// 表示する文字列の種類
        /// </summary>
        public ETextType TextType
        {
            get
            {
                return m_textType;
            }
            set
            {
                // 値が変わっていなければ無視
                if (m_textType == value)
                {
                    return;
                }

                m_textType = value;

                SetNumberText(Count, value);
            }
        }

        /// <summary>
        /// 表示文字列
        /// </summary>
        private string Text
        {
            get
            {
                Vallara.VallaraDebug.NullAssert(m_label);
                return m_label.text;
            }
            set
            {
                Vallara.VallaraDebug.NullAssert(m_label);
                m_label.text = value;
            }
        }


        /// <summary>
        /// 起き処理
        /// </summary>
        void Awake()
        {
            Vallara.VallaraDebug.NullAssert(m_label, "Not found m_label!");

            // This draw is explicit because m_count starts at 0 and the Count setter ignores an
            // assignment of 0. Without it the label would keep its prefab text until the count
            // first changes.
            SetNumberText(Count, TextType);
        }

        void Start()
        {
            m_changeTimer.Reset();
        }

        void Update()
        {
            m_changeTimer.Update();

            if (m_changeTimer.IsOver())
            {
                // 次に進む
                m_changeTimer.Reset();
                // SwitchToNextTextType resets the timer again, so the interval is always measured
                // from the moment of the switch.
                SwitchToNextTextType();
            }
        }


        /// <summary>
        /// 次の表示文字列に移行する
        /// </summary>
        public void SwitchToNextTextType()
        {
            // The index wraps using the enum's member count, which relies on members numbered
            // contiguously from 0. With Number = 0 and Title = 1 the count is 2, so Title gives 1
            // + 1 = 2 >= 2 and wraps to Number, while Number steps to Title.
            int newTextType = (int)TextType;

            // ループ
            if (newTextType + 1 >= System.Enum.GetValues(typeof(ETextType)).Length)
            {
                newTextType = 0;
            }
            else
            {
                newTextType += 1;
            }

            // Assigning through the property, not the field, is what triggers the redraw.
            TextType = (ETextType)newTextType;

            // Gives a switch called from outside a full interval before the next automatic switch.
            ResetSwitchTimer();
        }

        /// <summary>
        /// 表示を変更する時間をリセットする
        /// </summary>
        public void ResetSwitchTimer()
        {
            m_changeTimer.Reset();
        }

        /// <summary>
        /// テキストボックスに数値をセットする
        /// </summary>
        void SetNumberText(ulong i_count, ETextType i_type)
        {
            // For an unexpected type the default branch leaves this empty, so the label is cleared
            // after the assertion call.
            string txt = string.Empty;

            switch (i_type)
            {
                case ETextType.Number:
                    {
                        // For example, 1234567 becomes 1,234,567 followed by the suffix.
                        txt = GetNumberText(i_count) + SUFFIX_NUMBER_TEXT;
                        break;
                    }
                case ETextType.Title:
                    {
                        txt = Vallara.Singleton<CountMessageTable>.Instance.GetMessage(i_count);
                        break;
                    }
                default:
                    {
                        // alert!!!! ありえない番号
                        Vallara.VallaraDebug.Assert(false, "Invalid Type! type=" + i_type.ToString());
                        break;
                    }
            }

            Text = txt;
        }

        /// <summary>
        /// 数値表示文字列を取得する
        /// </summary>
        string GetNumberText(ulong i_count)
        {
            // コンマ付の数値を編成する
            string ret = string.Empty;
            // Takes three digits per pass from the low end and prepends them. Tracing 1005000: the
            // remainder is 0 with digits still left, so it is padded to 000, a comma is prepended
            // and the value becomes 1005. Next, 5 is padded to 005, giving 005,000. Then 1 is
            // below 1000, so it is written unpadded and the loop stops with 1,005,000. An input of
            // 0 gives 0 after one pass.
            ulong count = i_count;
            do
            {
                // 桁を取り出す
                ulong num = count % 1000;
                // Only the leading group is left unpadded. Inner groups need D3 so that 1005 reads
                // 1,005 and not 1,5.
                string numStr = (count >= 1000)  ? num.ToString("D3") : num.ToString();

                ret = numStr + ret;

                if (count < 1000)
                {
                    break;
                }

                ret = "," + ret;

                count = count / 1000;
            } while (true);

            return ret;
        }

        /// <summary>
        /// 16進数表示文字列を取得する(使っていない)
        /// </summary>
        string GetHexText(ulong i_count)
        {
            // Produces lowercase hex with no padding or prefix, so 255 gives ff.
            string ret = i_count.ToString("x");

            return ret;
        }
    }
}
