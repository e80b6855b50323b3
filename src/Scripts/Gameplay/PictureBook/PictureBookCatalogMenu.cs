/*
 * Builds the picture book's card catalogue. Awake creates one card for each mandragora the table
 * reports as unlocked, packs the cards four to a box, and places the boxes under an NGUI
 * UICenterOnChild so that each box is one page. Next and back wrap the page number and centre the
 * matching box. When centring ends, the page is recomputed from the centred box, so dragging and
 * the buttons stay in step. Page numbers live only as label text. Selecting a card opens the hint
 * window for a never-harvested mandragora; otherwise it clears the card's New mark and switches to
 * the detail state.
 */
using Vallara;
using GameSystem;
using Gameplay.Window;
using SaveSystem;
using System.Collections.Generic;
using UI;
using UnityEngine;

namespace Gameplay.PictureBook
{
    //-------------------------------------------------------------------------
    /// <summary>
    /// 図鑑ターンテーブルUIクラス.
    /// </summary>
    //-------------------------------------------------------------------------
    internal class PictureBookCatalogMenu : PictureBookMenuBase
    {
        /// <summary>
        /// カード箱の大きさ
        /// </summary>
        private const int CARD_BOX_SIZE = 4;


        //-------------------------------------------------------------------------
        // Private Method
        //-------------------------------------------------------------------------

        /// <summary>
        /// 起動.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            VallaraDebug.NullAssert(m_cardCenterObj, "m_cardCenterObj");
            // Hooked up before any page change, so a centring finished by dragging also updates
            // the page label.
            m_cardCenterObj.onFinished = OnFinishChangePage;

            // Must run before MaxPage is set, because the page count is the number of boxes this
            // creates.
            CreateMandragoraCard();

            CurrentPage = 1;
            MaxPage = m_cardBoxList.Count;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Start()
        {
        }

        /// <summary>
        /// 始動.
        /// </summary>
        private void OnEnable()
        {
        }

        /// <summary>
        /// マンドラゴラカードを生成する.
        /// </summary>
        private void CreateMandragoraCard()
        {
            VallaraDebug.NullAssert(m_cardPrefab, "Not set m_cardPrefab!");
            VallaraDebug.NullAssert(m_cardBoxPrefab, "Not set m_cardBoxPrefab!");
            VallaraDebug.NullAssert(m_cardCenterObj, "Not set m_cardParentObj!");

            // ターンテーブルを生成する.
            m_cardList.Clear();
            List<Mandragora.MandragoraInformation> infos = Singleton<Mandragora.MandragoraTable>.Instance.FindCurrentUnlockMandragoraList();
            foreach (Mandragora.MandragoraInformation info in infos)
            {
                PictureBookMandragoraCard card = Object.Instantiate(m_cardPrefab) as PictureBookMandragoraCard;
                VallaraDebug.NullAssert(card, "Not set m_cardPrefab!");

                // Setting the ID makes the card load its sprite, name and marks from the table and
                // save data straight away.
                card.MandragoraID = info.ID;
                card.m_onSelect += OnSelectCard;
                m_cardList.Add(card);
            }

            // カード用の箱を作成する.
            for (int i = 0, count = (m_cardList.Count + CARD_BOX_SIZE - 1) / CARD_BOX_SIZE; i < count; ++i)
            {
                // There are (cards + 3) / 4 boxes, a ceiling division: 9 cards give 12 / 4 = 3
                // boxes holding cards 0-3, 4-7 and 8, while 8 cards give 11 / 4 = 2 full boxes.
                PictureBookMandragoraCardBox cardBox = Object.Instantiate(m_cardBoxPrefab) as PictureBookMandragoraCardBox;
                VallaraDebug.NullAssert(cardBox, "Invalid m_cardBoxPrefab!");
                
                // 箱にカードをセットする.
                for (int j = 0; j < CARD_BOX_SIZE && (i * CARD_BOX_SIZE) + j < m_cardList.Count; ++j)
                {
                    // Flat index into m_cardList; the second test of the inner loop stops early in
                    // a last, partly filled box.
                    int k = (i * CARD_BOX_SIZE) + j;
                    cardBox.AddCard(m_cardList[k].gameObject);
                }
                cardBox.name = i.ToString("D3") + "_box";

                // シーンオブジェクトをセットする.
                GameUtility.AttachParentGameObject(cardBox.gameObject, m_cardCenterObj.gameObject);
                Vector3 localPos = cardBox.transform.localPosition;
                // Box i sits at local x = i under the centring object, giving pages from left to
                // right in creation order.
                localPos.x = i;
                cardBox.transform.localPosition = localPos;
                // List index i is page i + 1, and the page methods index the list as CurrentPage -
                // 1.
                m_cardBoxList.Add(cardBox);
            }
        }

        /// <summary>
        /// カードが選択された.
        /// </summary>
        private void OnSelectCard(int i_mandragoraID)
        {
            // The ID is sent before the branch, so it goes out whether the hint or the detail
            // screen follows.
            SendParameter("MandragoraID", i_mandragoraID);
            var resultMap = Singleton<SaveVariable>.Instance.CropMandragoraList;
            VallaraDebug.Assert(resultMap.ContainsKey(i_mandragoraID), "Not found CropList! id=" + i_mandragoraID);
            int resultCount = resultMap[i_mandragoraID].Count;
            if (resultCount == 0)
            {
                // 収穫したことのないマンドラゴラなら図鑑ヒント画面へ.

                SetCollision(false);
                // Child colliders are switched off first so no card can be tapped while the hint
                // window is up; PictureBookMenuBase turns them back on when the window closes.
                CreateHintMessage(i_mandragoraID);
                return;
            }

            // New付けを解除.
            resultMap[i_mandragoraID].NewFlag = false;
            // The card is found by ID so its New mark is hidden together with the save-data flag
            // cleared just above.
            PictureBookMandragoraCard selectedCard = m_cardList.Find((PictureBookMandragoraCard card) => { return card.MandragoraID == i_mandragoraID; });
            selectedCard.ShowNewMarkFlag = false;

            // 詳細画面へ.
            SendCommand(EStateCommand.SwitchState, PictureBookUIManager.EMenu.Detail.ToString());
        }

        //-------------------------------------------------------------------------
        // Public Method
        //-------------------------------------------------------------------------
        /// <summary>
        /// 次のページへ移動する.
        /// </summary>
        public void OnNextPage()
        {
            CurrentPage++;
            // Wraps past the last page: with MaxPage 3, page 3 becomes 4 and then 1, which centres
            // box index 0.
            if (CurrentPage > MaxPage)
            {
                CurrentPage = 1;
            }
            m_cardCenterObj.CenterOn(m_cardBoxList[CurrentPage - 1].transform);
        }

        /// <summary>
        /// 前のページへ移動する.
        /// </summary>
        public void OnBackPage()
        {
            CurrentPage--;
            // Wraps before the first page: page 1 becomes 0 and then MaxPage.
            if (CurrentPage <= 0)
            {
                CurrentPage = MaxPage;
            }
            m_cardCenterObj.CenterOn(m_cardBoxList[CurrentPage - 1].transform);
        }

        /// <summary>
        /// ページの移動終了したときのイベントを取得する.
        /// </summary>
        private void OnFinishChangePage()
        {
            // Called by UICenterOnChild when centring ends. The index of the centred box becomes
            // the page; if no box matches, the label keeps its old value.
            for (int i = 0, count = m_cardBoxList.Count; i < count; ++i)
            {
                if (m_cardBoxList[i].gameObject == m_cardCenterObj.centeredObject)
                {
                    CurrentPage = i + 1;
                    break;
                }
            }
        }


        //-------------------------------------------------------------------------
        // Mutable Field
        //-------------------------------------------------------------------------
        // UI.

        [SerializeField]
        private UILabel m_currentPageLabel;
        [SerializeField]
        private UILabel m_maxPageLabel;
        [SerializeField]
        private UICenterOnChild m_cardCenterObj;
        [SerializeField]
        private PictureBookMandragoraCard m_cardPrefab;
        [SerializeField]
        private PictureBookMandragoraCardBox m_cardBoxPrefab;

        private List<PictureBookMandragoraCard> m_cardList = new List<PictureBookMandragoraCard>();
        private List<PictureBookMandragoraCardBox> m_cardBoxList = new List<PictureBookMandragoraCardBox>();


        //-------------------------------------------------------------------------
        // Property
        //-------------------------------------------------------------------------
        /// <summary>
        /// 現在のページを取得・設定する.
        /// </summary>
        private int CurrentPage
        {
            get
            {
                VallaraDebug.NullAssert(m_currentPageLabel, "Not set m_currentPageLabel!");
                // The label text is the only store for the page number, so every read parses it
                // and an increment is a parse followed by a write.
                return int.Parse(m_currentPageLabel.text);
            }
            set
            {
                VallaraDebug.NullAssert(m_currentPageLabel, "Not set m_currentPageLabel!");
                m_currentPageLabel.text = value.ToString();
            }
        }
        /// <summary>
        /// 最大ページを取得・設定する.
        /// </summary>
        private int MaxPage
        {
            get
            {
                VallaraDebug.NullAssert(m_maxPageLabel, "Not set m_maxPageLabel!");
                return int.Parse(m_maxPageLabel.text);
            }
            set
            {
                VallaraDebug.NullAssert(m_maxPageLabel, "Not set m_maxPageLabel!");
                m_maxPageLabel.text = value.ToString();
            }
        }
    }
}
