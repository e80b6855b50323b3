/*
 * Places an animated pointing-hand sprite beside a target object. CreateHandIcon loads the prefab,
 * parents it to the target's parent, copies the target's local x and y, and stores the requested
 * direction. Start, which Unity runs later before the object's first update, then turns the sprite
 * to that direction and ping-pongs it along the pointing axis. The direction is read only in
 * Start, so it has to be set before that first frame, as the factory does.
 */
using GameSystem;
using Gameplay;
using UnityEngine;

namespace UI
{

    /// <summary>
    /// 手アイコン
    /// </summary>
    class HandIcon : MonoBehaviour
    {
        /// <summary>
        /// 表示位置の種類
        /// </summary>
        public enum EPosition
        {
            Bottom = 0,
            BottomRight,
            Right,
            TopRight,
            Top,
            TopLeft,
            Left,
            BottomLeft
        };


        /// <summary>
        /// 方向の基本角度
        /// </summary>
        private const float POSITION_ANGLE_BASE = 45.0f;

        /// <summary>
        /// 生成リソースのパス
        /// </summary>
        private const string RESOURCE_PATH = "Utility/HandIcon";


        /// <summary>
        /// 管理スプライト
        /// </summary>
        [SerializeField]
        private UISprite m_sprite;

        /// <summary>
        /// 移動方向
        /// </summary>
        [SerializeField]
        private EPosition m_positionType;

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

            // Each enum step is 45 degrees about z: Bottom is 0, Right (2) is 90 and BottomLeft
            // (7) is 315. Rotating Vector3.down by the same angle gives the travel direction, so
            // Bottom moves toward -y, Right toward +x and Top toward +y.
            float angle = POSITION_ANGLE_BASE * (int)m_positionType;

            // 角度を設定
            m_sprite.transform.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);

            // 角度を考慮して移動方向を決定
            Vector3 moveDir = m_sprite.transform.localRotation * Vector3.down;


            // 問題がないように根元をポイントした位置にする
            float offset = m_sprite.height * 0.5f;
            // The start point is pushed half the sprite's height along the travel direction, for
            // example 32 units for a height of 64. The end point lies m_moveDistance beyond it.
            Vector3 fromPos = m_sprite.transform.localPosition + (offset * moveDir);
            // 移動先を決める
            Vector3 toPos = fromPos + (m_moveDistance * moveDir);


            m_sprite.transform.localPosition = fromPos;

            // 移動開始
            var tween = TweenPosition.Begin(m_sprite.gameObject, m_moveDuration, toPos);
            // PingPong makes the tween run back and forth between fromPos and toPos without
            // stopping.
            tween.style = UITweener.Style.PingPong;
        }

        /// <summary>
        /// アイコンを生成
        /// </summary>
        public static HandIcon CreateHandIcon(GameObject i_pointObject, EPosition i_position)
        {
            // メニューロを生成
            GameObject handObj = Vallara.Singleton<ResourceCache>.Instance.LoadGameObject(RESOURCE_PATH);
            Vallara.VallaraDebug.NullAssert(handObj, "Not created object! path=" + RESOURCE_PATH);
            // 親のオブジェクト配下にする
            GameUtility.AttachParentGameObject(ref handObj, i_pointObject.transform.parent.gameObject);

            // 座標を設定
            Vector3 pos = i_pointObject.transform.localPosition;
            {
                // zはプレハブの値にしておく
                pos.z = handObj.transform.localPosition.z;
            }
            // Local coordinates carry over because the icon sits under the same parent as the
            // target. Only z is kept from the prefab.
            handObj.transform.localPosition = pos;

            HandIcon ctrl = handObj.GetComponent<HandIcon>();
            Vallara.VallaraDebug.NullAssert(ctrl, "Not found component " + typeof(HandIcon));

            ctrl.m_positionType = i_position;

            return ctrl;
        }
    }
}
