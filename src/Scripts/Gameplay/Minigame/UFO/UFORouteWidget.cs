/*
 * Plays a route-blocking effect and then picks a random route. ChangeRoute only raises a flag,
 * which Idle consumes to start Appearance, where a mandragora tweens to m_endPos. SetBlock then
 * shows and spins the route object for m_idleTime and chooses a random Route. Remove tweens the
 * mandragora back to its recorded start and returns to Idle. Tween completion is signalled through
 * m_moveMandragora, which OnFinishMove clears.
 */
using UnityEngine;
using Vallara;
using Sound;

namespace Gameplay.Minigame.UFO
{
    /// <summary>
    /// UFOのルート表示クラス
    /// </summary>
    internal class UFORouteWidget : MonoBehaviour
    {
        /// <summary>
        /// Degrees per second for the spinning route object: 2160, or six turns a second, so the
        /// default half-second block spins three times.
        /// </summary>
        private const float ROLL_SPEED = 360 * 6;

        #region SerializeField

        [SerializeField]
        private GameObject m_routeObject;
        [SerializeField]
        private GameObject m_mandragoraObj;
        [SerializeField]
        private UISpriteAnimation m_animation;

        [SerializeField]
        private Vector3 m_endPos = Vector3.zero;
        [SerializeField]
        private float m_moveTime = 1.5f;
        [SerializeField]
        private float m_idleTime = 0.5f;
        #endregion

        /// <summary>
        /// A request raised while an effect is playing starts the next cycle once the state is back
        /// in Idle. m_moveMandragora stays true until the current mandragora tween finishes.
        /// </summary>
        private bool m_changeRoute;
        private bool m_moveMandragora;

        /// <summary> マンドラゴラの最初の位置 </summary>
        private Vector3 m_mandragoraStartPos = Vector3.zero;

        private FSMState m_fsmState = new FSMState();
        private Timer m_timer = new Timer();

        /// <summary>
        /// Candidate routes for ChangeRandomRoute, each picked with equal chance.
        /// </summary>
        private readonly UFOWaypoint.EWayType[] ROUTE =
        {
            UFOWaypoint.EWayType.ForkCenter,
            UFOWaypoint.EWayType.ForkRight,
            UFOWaypoint.EWayType.ForkLeft,
        };

        private UFOWaypoint.EWayType m_route = UFOWaypoint.EWayType.ForkCenter;
        public UFOWaypoint.EWayType Route
        {
            get
            {
                return m_route;
            }
            // ForkCenter hides the route object, ForkRight shows it rotated 90 degrees and
            // ForkLeft shows it at 0 degrees. These fixed angles replace whatever spin SetBlock
            // left. Any other value is stored without touching the object.
            private set
            {
                m_route = value;

                switch (value)
                {
                    case UFOWaypoint.EWayType.ForkCenter:
                        m_routeObject.SetActive(false);
                        break;
                    case UFOWaypoint.EWayType.ForkRight:
                        m_routeObject.SetActive(true);
                        m_routeObject.transform.localEulerAngles = new Vector3(0f, 0f, 90f);
                        break;
                    case UFOWaypoint.EWayType.ForkLeft:
                        m_routeObject.SetActive(true);
                        m_routeObject.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
                        break;

                    default:
                        break;
                }
            }
        }

        #region UnityCallbacks

        private void Awake()
        {
            VallaraDebug.NullAssert(m_routeObject, "Not set m_routeObject!");
            VallaraDebug.NullAssert(m_mandragoraObj, "Not set m_mandragoraObj!");
            VallaraDebug.NullAssert(m_animation, "Not set m_animation!");

            // The sprite animation runs only while the mandragora is moving.
            m_animation.enabled = false;

            RegistryState();
            m_fsmState.ChangeState(State_Idle);
        }

        private void Update()
        {
            m_fsmState.Update();
        }
        #endregion

        #region public methods

        /// <summary>
        /// ルート変更
        /// </summary>
        public void ChangeRoute()
        {
            m_changeRoute = true;
        }
        #endregion

        #region private methods
        /// <summary>
        /// ランダムにルート変更の準備
        /// </summary>
        private void ChangeRandomRoute()
        {
            // The int overload of Random.Range excludes the upper bound, so idx is 0, 1 or 2.
            int idx = UnityEngine.Random.Range(0, ROUTE.Length);
            Route = ROUTE[idx];
        }

        /// <summary>
        /// 移動終了コールバック
        /// </summary>
        private void OnFinishMove()
        {
            m_moveMandragora = false;
        }

        #region FSM

        /// <summary>
        /// ステート登録
        /// </summary>
        private void RegistryState()
        {
            m_fsmState.Reset();
            m_fsmState.Registry(State_Idle, State_Idle_Begin, State_Idle_End);
            m_fsmState.Registry(State_Appearance, State_Appearance_Begin, State_Appearance_End);
            m_fsmState.Registry(State_SetBlock, State_SetBlock_Begin, State_SetBlock_End);
            m_fsmState.Registry(State_Remove, State_Remove_Begin, State_Remove_End);
        }

        #region Idle

        private void State_Idle_Begin()
        {
        }

        /// <summary>
        /// 閉塞演出開始
        /// </summary>
        private void State_Idle()
        {
            if (m_changeRoute)
            {
                m_changeRoute = false;
                m_fsmState.ChangeState(State_Appearance);
            }
        }

        private void State_Idle_End()
        {
        }
        #endregion

        #region Appearance

        private void State_Appearance_Begin()
        {
            m_animation.enabled = true;

            m_moveMandragora = true;

            // The start is captured on every Appearance so Remove can return the mandragora to
            // wherever it stood.
            m_mandragoraStartPos = m_mandragoraObj.transform.localPosition;
            // 設置地点へマンドラゴラを移動させる
            var tween = TweenPosition.Begin(m_mandragoraObj, m_moveTime, m_endPos);
            // State_Appearance polls the flag that OnFinishMove clears, and moves on to SetBlock
            // when it drops.
            tween.SetOnFinished(OnFinishMove);
        }

        private void State_Appearance()
        {
            if (!m_moveMandragora)
            {
                m_fsmState.ChangeState(State_SetBlock);
            }
        }

        private void State_Appearance_End()
        {
            m_animation.enabled = false;
        }
        #endregion

        #region SetBlock

        private void State_SetBlock_Begin()
        {
            // SE
            SoundManger.Instance.PlayOnceSE(ESEType.UFO_SwithRoute);

            // 進路規制
            m_routeObject.SetActive(true);

            // 閉塞時間計測
            m_timer.Set(m_idleTime);
        }

        private void State_SetBlock()
        {
            // 回転
            m_routeObject.transform.Rotate(0, 0, ROLL_SPEED * Time.deltaTime);

            // 時間切れ
            m_timer.Update();
            if (m_timer.IsOver())
            {
                m_fsmState.ChangeState(State_Remove);
            }
        }

        private void State_SetBlock_End()
        {
            // 報酬用意
            ChangeRandomRoute();
        }
        #endregion

        #region Remove

        private void State_Remove_Begin()
        {
            m_animation.enabled = true;

            m_moveMandragora = true;
            // 報酬用意されるマンドラゴラを移動させる
            var tween = TweenPosition.Begin(m_mandragoraObj, m_moveTime, m_mandragoraStartPos);
            tween.SetOnFinished(OnFinishMove);
        }

        private void State_Remove()
        {
            if (!m_moveMandragora)
            {
                m_fsmState.ChangeState(State_Idle);
            }
        }

        private void State_Remove_End()
        {
            m_animation.enabled = false;
        }
        #endregion
        #endregion
        #endregion
    }
}
