/*
 * Fills the picture book's detail screen for one mandragora. SetID copies the character sprite,
 * name and description from the mandragora table, colours the rarity marks and shows the saved
 * harvest count. It then keeps the ID for the hint button. The rarity marks are gathered once in
 * Awake from children matched on m_rareSpriteName and ordered by position, so mark i in the list
 * stands for rarity level i + 1.
 */
using Vallara;
using GameSystem;
using Mandragora;
using SaveSystem;
using UI;
using System.Collections.Generic;
using UnityEngine;

namespace UI
{

    //-------------------------------------------------------------------------
    /// <summary>
    /// 図鑑詳細UIクラス.
    /// </summary>
    //-------------------------------------------------------------------------
    internal class PictureBookDetailMenu : PictureBookMenuBase
    {
        //-------------------------------------------------------------------------
        // MutableField
        //-------------------------------------------------------------------------
        [SerializeField]
        private GameObject m_characterObj;
        [SerializeField]
        private GameObject m_nameLabelObj;
        [SerializeField]
        private GameObject m_countLabelObj;
        [SerializeField]
        private GameObject m_descriptionLabelObj;

        /// <summary>
        /// Last ID passed to SetID; OnHint opens the hint for it.
        /// </summary>
        private int m_mandragoraID;
        [SerializeField]
        private string m_rareSpriteName = string.Empty; 
        private List<UISprite> m_rareSpriteList = new List<UISprite>();

        //-------------------------------------------------------------------------
        // プライベートメンバー関数
        //-------------------------------------------------------------------------

        /// <summary>
        /// 起動.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            VallaraDebug.NullAssert(m_characterObj, "Not set m_characterObj!");
            VallaraDebug.NullAssert(m_nameLabelObj, "Not set m_nameLabelObj!");
            VallaraDebug.NullAssert(m_countLabelObj, "Not set m_countLabelObj!");
            VallaraDebug.NullAssert(m_descriptionLabelObj, "Not set m_descriptionLabelObj!");
            // Children are matched on m_rareSpriteName and then put through GameUtility's position
            // sort, so list order is the order in which SetID lights the marks.
            GameObject[] rareList = GameUtility.FindGameObjectsFromNamePrefixInChildren(gameObject, m_rareSpriteName);
            List<GameObject> rareSortList = new List<GameObject>(rareList);
            GameUtility.SortGameObjectPositionInRightDownFromLeftUp(ref rareSortList);
            foreach (GameObject rareObj in rareSortList)
            {
                m_rareSpriteList.Add(rareObj.GetComponent<UISprite>());
            }
        }

        //-------------------------------------------------------------------------
        // パブリックメンバー関数
        //-------------------------------------------------------------------------
        /// <summary>
        /// IDをセットする.
        /// </summary>
        public void SetID(int i_id)
        {
            MandragoraInformation info = Singleton<MandragoraTable>.Instance.GetInfo(i_id);
            VallaraDebug.NullAssert(info, "Not found Mandragora! id" + i_id);

            // キャラクター画像をセットする.
            UISprite characterSprite = m_characterObj.GetComponent<UISprite>();
            // ChangeAtlas runs before the sprite name is assigned, so the name is applied after
            // whatever atlas info sets.
            info.ChangeAtlas(characterSprite);
            characterSprite.spriteName = info.IdleSprite;

            // 名前をセットする.
            UILabel nameLabel = m_nameLabelObj.GetComponent<UILabel>();
            nameLabel.text = info.Name;

            // 説明文をセットする.
            UILabel descriptionLabel = m_descriptionLabelObj.GetComponent<UILabel>();
            descriptionLabel.text = info.Description;

            // レア度をセットする.
            for (int i = 0, count = m_rareSpriteList.Count; i < count; ++i)
            {
                // The first Rare marks are white and the rest black: Rare 3 with five marks gives
                // white, white, white, black, black, and Rare 0 leaves all of them black.
                if (i < info.Rare)
                {
                    m_rareSpriteList[i].color = Color.white;
                }
                else
                {
                    m_rareSpriteList[i].color = Color.black;
                }
            }

            // 収穫回数をセットする.
            VallaraDebug.Assert(Singleton<SaveVariable>.Instance.CropMandragoraList.ContainsKey(info.ID), "Not found CropList! id=" + info.ID);
            // The harvest count comes from save data, not from the table, so it follows play
            // progress.
            int cropCount = Singleton<SaveVariable>.Instance.CropMandragoraList[info.ID].Count;
            UILabel countLabel = m_countLabelObj.GetComponent<UILabel>();
            countLabel.text = cropCount.ToString();

            // フィールドにIDをセットする.
            m_mandragoraID = i_id;
        }
        

        /// <summary>
        /// 閉じるボタンを押したときの処理.
        /// </summary>
        public void OnClose()
        {
            // Closing is reported as a "Return" button press through SendCommand instead of being
            // handled here.
            SendCommand(EStateCommand.PushedButton, "Return");
        }

        /// <summary>
        /// ヒントメッセージを表示するボタンを押したときの処理.
        /// </summary>
        public void OnHint()
        {
            // Colliders go off before the hint opens, and PictureBookMenuBase turns them back on
            // when the window closes.
            SetCollision(false);
            CreateHintMessage(m_mandragoraID);
        }
    }
}
