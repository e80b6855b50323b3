/*
 * Drives one catalogue card. Setting MandragoraID names the GameObject and fills its sprite and
 * name from the mandragora table. It then checks the saved harvest record to choose either a black
 * silhouette with "???" and a hint mark, or a New mark. The ID is normally set between Awake and
 * Start, so the marks are first kept as flags and only shown in Start; after Start,
 * ShowNewMarkFlag toggles the sprite directly. Selecting the card passes its ID to every
 * subscriber of m_onSelect.
 */
using UnityEngine;
using GameSystem;
using Vallara;
using SaveSystem;

namespace Gameplay.PictureBook
{

    //-------------------------------------------------------------------------
    /// <summary>
    /// ターンテーブルマンドラゴラの画像を処理するクラス.
    /// </summary>
    //-------------------------------------------------------------------------
    internal class PictureBookMandragoraCard : MonoBehaviour
    {
        //-------------------------------------------------------------------------
        // Private Method.
        //-------------------------------------------------------------------------

        /// <summary>
        /// 起動.
        /// </summary>
        private void Awake()
        {
            VallaraDebug.NullAssert(m_characterSprite, "Not set m_characterSprite!");
            VallaraDebug.NullAssert(m_nameLabel, "Not set m_characterSprite!");
            VallaraDebug.NullAssert(m_hintSprite, "Not set m_characterSprite!");
            VallaraDebug.NullAssert(m_newSprite, "Not set m_characterSprite!");
            // Both marks start hidden; Start later shows them according to the flags ApplySprite
            // may have set.
            m_hintSprite.gameObject.SetActive(false);
            m_newSprite.gameObject.SetActive(false);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Start()
        {
            // Applies the flags set between Awake and Start. From this point m_started lets
            // ShowNewMarkFlag switch the sprite itself.
            m_hintSprite.gameObject.SetActive(m_showHintMark);
            m_newSprite.gameObject.SetActive(m_showNewMark);
            m_started = true;
        }

        /// <summary>
        /// スプライトを適用する.
        /// </summary>
        private void ApplySprite()
        {
            // 名前の登録.
            gameObject.name = m_mandragoraID.ToString("D3") + "_Card";

            // マンドラゴラ情報の取得.
            Mandragora.MandragoraInformation info = Singleton<Mandragora.MandragoraTable>.Instance.GetInfo(m_mandragoraID);
            VallaraDebug.NullAssert(info, "Not found mandragoraInfo! id=" + m_mandragoraID);

            // スプライトの適用.
            VallaraDebug.NullAssert(m_characterSprite, "Not set m_characterSprite!");
            // The idle sprite is applied before the harvest check, so a never-harvested card shows
            // the same sprite tinted black.
            info.ApplyIdleSprite(m_characterSprite);

            // 名前の適用.
            NameText = info.Name;

            // シルエットを非アクティブにする.
            SilhouetteFlag = false;

            // 収穫結果の確認.
            VallaraDebug.Assert(Singleton<SaveVariable>.Instance.CropMandragoraList.ContainsKey(m_mandragoraID), "Not found CropList! id=" + m_mandragoraID);
            SaveVariable.CropInformation cropInfo = Singleton<SaveVariable>.Instance.CropMandragoraList[m_mandragoraID];
            // The normal tint and real name set above stand for a harvested mandragora and are
            // overridden only when the count is zero.
            if(cropInfo.Count == 0)
            {
                // 収穫回数が無い場合はシルエットにする.
                SilhouetteFlag = true;
                // The real name is replaced, so a never-harvested card does not reveal it.
                NameText = INVALID_NAME;
                m_showHintMark = true;
            }
            else if(cropInfo.NewFlag == true)
            {
                // 収穫していてNEW付けされているならばNewマークを付ける.
                m_showNewMark = true;
            }
        }


        //-------------------------------------------------------------------------
        // Public Method.
        //-------------------------------------------------------------------------

        /// <summary>
        /// カードが選択された.
        /// </summary>
        public void OnSelectCard()
        {
            // m_onSelect starts with an empty handler, so invoking it with no subscribers does
            // nothing instead of failing on null.
            m_onSelect(m_mandragoraID);
        }

        //-------------------------------------------------------------------------
        // Mulatble Field.
        //-------------------------------------------------------------------------

        [SerializeField]
        private UISprite m_characterSprite;
        [SerializeField]
        private UILabel m_nameLabel;
        [SerializeField]
        private UISprite m_hintSprite;
        [SerializeField]
        private UISprite m_newSprite;

        private const string INVALID_NAME = "???";
        /// <summary>
        /// Backing field for MandragoraID; its setter also refreshes the display.
        /// </summary>
        private int m_mandragoraID;
        /// <summary>
        /// Set by ApplySprite and applied to the hint sprite in Start.
        /// </summary>
        private bool m_showHintMark;
        private bool m_showNewMark;
        /// <summary>
        /// False until Start runs; decides whether ShowNewMarkFlag changes the sprite or only the
        /// flag.
        /// </summary>
        private bool m_started;


        //-------------------------------------------------------------------------
        // Property.
        //-------------------------------------------------------------------------
        /// <summary>
        /// マンドラゴラIDを取得・設定する.
        /// </summary>
        public int MandragoraID 
        { 
            get 
            { return m_mandragoraID; }
            set
            { 
                m_mandragoraID = value; 
                // Each assignment reloads sprite, name and marks, reading the table and save data
                // again.
                ApplySprite();
            }
        }

        /// <summary>
        /// The empty default handler keeps the event non-null; the catalogue menu adds its handler
        /// on top of it.
        /// </summary>
        public event System.Action<int> m_onSelect = (int ID) => { };
        
        /// <summary>
        /// 名前テキストを取得・設定する.
        /// </summary>
        private string NameText
        {
            get
            {
                VallaraDebug.NullAssert(m_nameLabel, "Not set m_characterSprite!");
                return m_nameLabel.text;
            }
            set
            {
                VallaraDebug.NullAssert(m_nameLabel, "Not set m_characterSprite!");
                m_nameLabel.text = value;
            }
        }

        /// <summary>
        /// シルエットフラグ
        /// </summary>
        private bool SilhouetteFlag
        {
            get
            {
                VallaraDebug.NullAssert(m_characterSprite, "Not set m_characterSprite!");
                // The silhouette is encoded as the sprite tint: black means silhouette and white
                // means normal, so any other tint reads as not a silhouette.
                return m_characterSprite.color == Color.black;
            }
            set
            {
                VallaraDebug.NullAssert(m_characterSprite, "Not set m_characterSprite!");
                m_characterSprite.color = value ? Color.black : Color.white;
            }
        }

        /// <summary>
        /// 未取得マークのON/OFF
        /// </summary>
        public bool ShowNewMarkFlag
        {
            get
            {
                return m_showNewMark;
            }
            set
            {
                m_showNewMark = value;
                // Before Start, only the flag is stored because Start will apply it; after Start,
                // the sprite is switched at once.
                if (m_started == true)
                {
                    VallaraDebug.NullAssert(m_newSprite, "Not set m_characterSprite!");
                    m_newSprite.gameObject.SetActive(value);
                }
            }
        }
    }
}
