/*
 * Shows a marker sprite that bobs up and down next to a target object. CreateNewMarkIcon loads the
 * prefab under the target's parent and places it at the target's local x and y plus a caller
 * offset. Start then ping-pongs the sprite between its own local position and a point
 * m_moveDistance higher on y.
 */
using GameSystem;
using Gameplay;
using UnityEngine;

namespace UI
{

    /// <summary>
    /// NEW表示状態のアイコン
    /// </summary>
    class NewMarkIcon : MonoBehaviour
    {
        /// <summary>
        /// 生成リソースのパス
        /// </summary>
        private const string RESOURCE_PATH = "Utility/NewMarkIcon";


        /// <summary>
        /// 管理スプライト
        /// </summary>
        [SerializeField]
        private UISprite m_sprite;

        /// <summary>
        /// 移動幅
        /// </summary>
        [SerializeField]
        private float m_moveDistance = 30.0f;

        /// <summary>
        /// 移動にかかる時間
        /// </summary>
        [SerializeField]
        private float m_moveDuration = 0.5f;


        /// <summary>
        /// 開始前処理
        /// </summary>
        void Start()
        {
            Vallara.VallaraDebug.NullAssert(m_sprite, "Not set m_sprite!");


            Vector3 fromPos = m_sprite.transform.localPosition;
            Vector3 toPos = m_sprite.transform.localPosition;
            // Only y changes, so with the default distance of 30 the sprite rises 30 units and
            // comes back.
            toPos.y += m_moveDistance;


            // 設置位置
            m_sprite.transform.localPosition = fromPos;

            // 移動開始
            var tween = TweenPosition.Begin(m_sprite.gameObject, m_moveDuration, toPos);
            tween.style = UITweener.Style.PingPong;
        }

        /// <summary>
        /// アイコンを生成
        /// </summary>
        public static NewMarkIcon CreateNewMarkIcon(GameObject i_pointObject, Vector3 i_offset)
        {
            // 制御オブジェクトを生成
            GameObject markObj = Vallara.Singleton<ResourceCache>.Instance.LoadGameObject(RESOURCE_PATH);
            Vallara.VallaraDebug.NullAssert(markObj, "Not created object! path=" + RESOURCE_PATH);
            // 親のオブジェクト配下にする
            GameUtility.AttachParentGameObject(ref markObj, i_pointObject.transform.parent.gameObject);

            // 座標を設定
            Vector3 pos = i_pointObject.transform.localPosition;
            {
                // zはプレハブの値にしておく
                pos.z = markObj.transform.localPosition.z;
            }
            // The offset is added after z is taken from the prefab, so a nonzero i_offset.z shifts
            // the depth away from the prefab value.
            markObj.transform.localPosition = pos + i_offset;

            // スクリプトを保持
            NewMarkIcon ctrl = markObj.GetComponent<NewMarkIcon>();
            // The returned component needs no further setup, because everything it animates is
            // serialized on the prefab.
            Vallara.VallaraDebug.NullAssert(ctrl, "Not found component " + typeof(NewMarkIcon));

            return ctrl;
        }
    }
}
