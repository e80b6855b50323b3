/*
 * Animates an arrow sprite that nudges in one of four directions, and hides it once a watched
 * object has moved past a threshold. Start rotates the sprite 90 degrees per enum step and
 * ping-pongs it along that direction. Update re-evaluates IsOverPosition every frame and sets the
 * sprite active or inactive to match. The threshold is compared on y for Up and Down and on x for
 * Right and Left, in the watched object's local space.
 */
using UI;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// 次ページに進めるか確認するためのアイコン
    /// </summary>
    class NextPositionChecker : MonoBehaviour
    {
        /// <summary>
        /// 移動方向の種類
        /// </summary>
        public enum EDirection
        {
            Right = 0,
            Up,
            Left,
            Down,
        }


        /// <summary>
        /// 方向の基本角度
        /// </summary>
        private const float DIRECTION_ANGLE_BASE = 90.0f;


        /// <summary>
        /// 管理スプライト
        /// </summary>
        [SerializeField]
        private UISprite m_sprite;

        /// <summary>
        /// 位置を確認するオブジェクト
        /// </summary>
        [SerializeField]
        private GameObject m_checkObject;

        /// <summary>
        /// 移動方向
        /// </summary>
        [SerializeField]
        private EDirection m_directionType = EDirection.Down;

        /// <summary>
        /// 位置確認座標
        /// </summary>
        [SerializeField]
        private float m_checkPosition;

        /// <summary>
        /// 確認位置を逆右優先にするか
        /// </summary>
        [SerializeField]
        private bool m_reversePosition;

        /// <summary>
        /// 移動幅
        /// </summary>
        [SerializeField]
        private float m_moveDistance = 20.0f;

        /// <summary>
        /// 移動にかかる時間
        /// </summary>
        [SerializeField]
        private float m_moveDuration = 1.0f;


        /// <summary>
        /// 開始前処理
        /// </summary>
        void Start()
        {
            Vallara.VallaraDebug.NullAssert(m_sprite, "Not set m_sprite!");

            // Right is 0, Up 90, Left 180 and Down 270 degrees. Rotating Vector3.right by that
            // angle gives the travel direction, so Up moves toward +y and Down toward -y.
            float angle = DIRECTION_ANGLE_BASE * (int)m_directionType;

            // 角度を設定
            m_sprite.transform.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);

            // 角度を考慮して移動方向を決定
            Vector3 moveDir = m_sprite.transform.localRotation * Vector3.right;


            Vector3 fromPos = m_sprite.transform.localPosition;
            // The sprite moves m_moveDistance from where it was placed, which is 20 units by
            // default.
            Vector3 toPos = fromPos + (m_moveDistance * moveDir);

            m_sprite.transform.localPosition = fromPos;

            // 移動開始
            var tween = TweenPosition.Begin(m_sprite.gameObject, m_moveDuration, toPos);
            tween.style = UITweener.Style.PingPong;
        }

        /// <summary>
        /// 更新前処理
        /// </summary>
        void Update()
        {
            // 一定位置を越えたかを判定する
            if (IsOverPosition() == true)
            {
                m_sprite.gameObject.SetActive(false);
            }
            else
            {
                m_sprite.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 位置確認オブジェクトが決められた位置を越えているか判定
        /// </summary>
        bool IsOverPosition()
        {
            if (m_checkObject == null)
            {
                // With no watched object, the arrow never counts as passed and stays visible.
                return false;
            }

            Vector3 checkPos = m_checkObject.transform.localPosition;
            float value = ((m_directionType == EDirection.Down) || (m_directionType == EDirection.Up)) ? checkPos.y : checkPos.x;

            switch (m_directionType)
            {
                case EDirection.Right:
                    {
                        // Right and Up count as passed at or above m_checkPosition, and Left and
                        // Down at or below it. m_reversePosition swaps the comparison, and in both
                        // forms equality counts as passed. For example, with Down, a threshold of
                        // -200 and a watched y of -250, -250 <= -200, so the arrow is hidden.
                        // Reversed, it would instead be hidden while y is -200 or higher.
                        return m_reversePosition ? (value <= m_checkPosition) : (value >= m_checkPosition);
                    }
                case EDirection.Up:
                    {
                        return m_reversePosition ? (value <= m_checkPosition) : (value >= m_checkPosition);
                    }
                case EDirection.Left:
                    {
                        return m_reversePosition ? (value >= m_checkPosition) : (value <= m_checkPosition);
                    }
                case EDirection.Down:
                    {
                        return m_reversePosition ? (value >= m_checkPosition) : (value <= m_checkPosition);
                    }
            }

            // Reached only for a value outside the four named directions.
            return false;
        }
    };
}
