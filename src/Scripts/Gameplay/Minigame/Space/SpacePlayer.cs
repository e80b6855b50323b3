/*
 * Player-controlled UFO. A virtual stick moves it directly, and holding the stick builds speed
 * from the base speed toward m_speedMax. A state machine runs Action, then Crash, then Deactive.
 * Crash plays rotation and scale tweens; when the scale tween finishes, the machine moves to
 * Deactive, which raises m_onCrashed, and Restart returns it to Action. While in Action it also
 * runs the damage blink and publishes stick input as InputInfo, including up/down/left/right
 * flags. It opts out of force fields through CanApplyForce, and it exposes the power type of its
 * child SpaceUFOPower.
 */
#region using

using UnityEngine;
using Vallara;

#endregion

namespace Gameplay.Minigame.Space {
    //============================================================
    // SpacePlayer

    /// <summary>
    /// UFOクラス。
    /// </summary>
    public class SpacePlayer : SpacePhysicalObject {

        /// <summary>
        /// Per-frame snapshot of the stick. Move clears and refills it, and it is also cleared on
        /// entering or leaving Action.
        /// </summary>
        public class InputInfo {
            public InputInfo() {
                Reset();
            }

            public bool         IsPress { get; set; }
            public Vector3      CenterPosition { get; set; }
            public EObjectDirectionFlags  DirectionFlags { get; set; }

            public void         Reset() {
                this.IsPress        = false;
                this.CenterPosition = Vector3.zero;
                this.DirectionFlags = 0;
            }
        }

        /// <summary>
        /// Centre angle in degrees of one direction sector, and the flag that sector sets.
        /// </summary>
        private class AngleInfo {
            public AngleInfo( float i_angle, EObjectDirectionFlags i_flag ) {
                this.Angle  = i_angle;
                this.DirectionFlags    = i_flag;
            }

            public float    Angle { get; set; }
            public EObjectDirectionFlags  DirectionFlags { get; set; }
        }

        #region Event

        /// <summary>
        /// 衝突したときのデリゲート.
        /// </summary>
        public event System.Action                  m_onCrashed = delegate() { };

        #endregion

        //! 利用する定数.
        //! ・Range( 0f, 360f ).
        //  ・範囲用の変数.
        private const float ANGLE_RANGE = 135f;    // 角度範囲.
        /// <summary>
        /// 67.5°, so each sector spans 135°. Neighbouring sectors are 90° apart and overlap by 45°,
        /// so diagonal input sets two flags.
        /// </summary>
        private const float ANGLE_RANGE_HALF = ANGLE_RANGE / 2f;   // 角度範囲半分.

        /// <summary>
        /// Speed reached when the speed-up timer completes; Awake raises it to at least the base
        /// speed.
        /// </summary>
        [Header( "Move" )]
        [SerializeField, Range( 0f, 2000f )]
        private float               m_speedMax;     // 最大速度.

        /// <summary>
        /// Length of the damage blink; when it runs out, DamageFlag is cleared.
        /// </summary>
        [Header( "Damage" )]
        [SerializeField]
        private Vallara.Timer           m_damageTimer = new Vallara.Timer();  // ダメージエフェクト時間.
        [SerializeField]
        private float               m_damageBlinkTime   = 0.1f;         // ダメージを受けた時の点滅の周期時間.
        [SerializeField]
        private Color               m_damageBlinkColor  = Color.red;  // ダメージを受けた時の点滅の色.
        /// <summary>
        /// Advances while the stick is held and the UFO is not damaged; Speed blends toward
        /// m_speedMax by its TimePercent.
        /// </summary>
        [SerializeField]
        private Vallara.Timer           m_speedUpTimer      = new Vallara.Timer(); // 移動速度強化用のタイマー.
        /// <summary>
        /// Together with DamageFlag, blocks damage in CanReceiveDamage. It is cleared when Action
        /// ends and on Restart.
        /// </summary>
        private bool                m_invincible = false;   // 無敵所持判定.
        
        [Header( "Reference" )]
        [SerializeField]
        private UISprite              m_ufoSprite;                    // アニメーションするスプライト.
        [SerializeField]
        private SpaceUFOPower         m_powerObject;                  // UFOの引力状態.

        private VirtualStickInput   m_moveController    = new VirtualStickInput();  // 仮想スティック.
        //! 演出用.
        private TweenColor          m_damageTweenColor  = null;     // ダメージ演出用.
        private TweenRotation       m_crashTweenRot     = null;     // 衝突演出用 -> Rotataion.
        private TweenScale          m_crashTweenScale   = null;     // 衝突演出用 -> Scale.

        //! 状態.
        private InputInfo           m_currentInputInfo  = new InputInfo();
        private FSMState            m_fsmState = new FSMState();

        /// <summary>
        /// Sectors centred at 0, 90, 180 and 270 degrees, checked in order for each input.
        /// </summary>
        private readonly AngleInfo[]    ANGLE_INFOS = {
            new AngleInfo( 0f, EObjectDirectionFlags.Up ),
            new AngleInfo( 90f, EObjectDirectionFlags.Right ),
            new AngleInfo( 180f, EObjectDirectionFlags.Down ),
            new AngleInfo( 270f, EObjectDirectionFlags.Left ),
        };
        
        #region UnityMethod

        /// <summary>
        /// Missing sprite and power references are looked up in children; both tweens must be on
        /// this object.
        /// </summary>
        protected override void Awake() {
            base.Awake();
            VallaraDebug.NullAssert( base.ObjCollision );

            if( m_ufoSprite == null ) {
                m_ufoSprite = base.GetComponentInChildren< UISprite >();
            }
            VallaraDebug.NullAssert( m_ufoSprite, "Not found m_ufoSprite!" );

            if( m_powerObject == null ) {
                m_powerObject = base.GetComponentInChildren< SpaceUFOPower >();
            }
            VallaraDebug.NullAssert( m_powerObject, "Not found m_powerObject!" );

            m_crashTweenRot     = base.GetComponent<TweenRotation>();
            VallaraDebug.NullAssert( m_crashTweenRot, "Not found m_crashTweenRot!" );

            m_crashTweenScale   = base.GetComponent<TweenScale>();
            VallaraDebug.NullAssert( m_crashTweenScale, "Not found m_crashTweenScale!" );
            // The end of the crash shrink is what leads to Deactive and m_onCrashed.
            m_crashTweenScale.onFinished.Add( new EventDelegate( this.OnFinishScaleDownOfCrash ) );

            // Keeps the blend range non-negative. For example, with base speed 400 and max 300,
            // the max becomes 400 and no speed-up happens.
            m_speedMax = Mathf.Max( base.Speed, m_speedMax );

            // 状態.
            RegistryState();
        }

        /// <summary>
        /// The states were registered in Awake, so their handlers are ready when Action is entered
        /// here.
        /// </summary>
        protected override void Start() {
            base.Start();

            // 初期状態をアクションに.
            m_fsmState.ChangeState( State_Action );
        }

        /// <summary>
        /// The base update runs the AI when allowed, then the state machine runs the current state.
        /// </summary>
        protected override void UpdateInternal() {
            base.UpdateInternal();

            m_fsmState.Update();
        }

        #endregion

        #region Props
        
        /// <summary>
        /// Reads true while the blink tween exists and is enabled, so damage ends exactly when the
        /// tween is disabled.
        /// </summary>
        public bool DamageFlag {
            get { return m_damageTweenColor != null && m_damageTweenColor.enabled; }
            set {
                if( value ) {
                    m_damageTimer.Reset();

                    // 点滅演出用の Tweener を生成.
                    m_damageTweenColor = TweenColor.Begin( m_ufoSprite.gameObject, m_damageBlinkTime, m_damageBlinkColor );
                    // PingPong makes the colour swing back and forth instead of fading once.
                    m_damageTweenColor.style = UITweener.Style.PingPong;
                    
                    // 無敵付与で移動速度増加の演出を行わない.
                    m_speedUpTimer.Reset();
                } else if( m_damageTweenColor != null ) {
                    // Turning damage off also restores white, because the tween may stop partway
                    // through a colour change.
                    m_damageTweenColor.enabled = false;
                    m_ufoSprite.color = Color.white;
                }
            }
        }

        public bool Invincible {
            get { return m_invincible; }
            set { m_invincible = value; }
        }

        /// <summary>
        /// For example, base 100, max 300 and a TimePercent of 0.5 give 100 + 200 × 0.5 = 200. A
        /// timer with zero duration, or a base already at the max, returns the base speed.
        /// </summary>
        public override float Speed {
            get {
                // 現在の速度が最大速度より大きい or タイマーが維持されていない場合.
                if( base.Speed >= m_speedMax || m_speedUpTimer.TimeDuration <= 0f ) {
                    return base.Speed;
                }

                // 最大速度と現在の速度差分を出す.
                float   deltaSpeed = m_speedMax - base.Speed;
                float   speed      = deltaSpeed * m_speedUpTimer.TimePercent;
                return base.Speed + speed;
            }
        }

        public InputInfo CurrentInput {
            get { return m_currentInputInfo; }
        }

        public SpaceUFOPower.EPowerType PowerType {
            get { return m_powerObject.PowerType; }
            set { m_powerObject.PowerType = value; }
        }

        #endregion

        #region Override

        /// <summary>
        /// UFO power fields skip the player, so it is never pulled or pushed by them.
        /// </summary>
        public override bool CanApplyForce() { return false; }

        #endregion

        #region Public

        /// <summary>
        /// Damage is refused during the blink or while invincible.
        /// </summary>
        public bool CanReceiveDamage() {
            return !DamageFlag && !Invincible;
        }

        public void Crash() {
            // Crashing only from Action keeps the crash tweens from restarting, and keeps a
            // deactivated UFO from crashing.
            if( m_fsmState.IsCurrent( State_Action ) ) {
                m_fsmState.ChangeState( State_Crash );
            }
        }

        public bool IsActive() {
            return m_fsmState.IsCurrent( State_Action );
        }

        /// <summary>
        /// Undoes the crash visuals and the damage state before entering Action at the given
        /// position.
        /// </summary>
        public void Restart( Vector3 i_position ) {
            m_crashTweenRot.enabled   = false;
            m_crashTweenScale.enabled = false;
            this.DamageFlag = false;
            this.Invincible = false;
            this.transform.localRotation = Quaternion.identity;
            this.transform.localScale    = Vector3.one;
            this.Position = i_position;
            m_fsmState.ChangeState( State_Action );
        }

        #endregion

        #region Private

        /// <summary>
        /// Called from State_Action, and only while DamageFlag is set.
        /// </summary>
        private void UpdateDamageEffect() {
            m_damageTimer.Update();
            // ダメージを受けた時の終了.
            if( m_damageTimer.IsOver() ) {
                this.DamageFlag = false;
            }
        }

        private void Move() {
            m_moveController.Update();

            // モシ.
            if( m_moveController.IsDown() ) {
                // Uses the overridden Speed, so the speed-up applies to stick movement.
                Vector3     move = m_moveController.Direction * this.DeltaSpeed;
                // 移動量を足す.
                this.Position   = this.Position + move;

                // ダメージを食らっている時にはタイマーを増やさない.
                if( !this.DamageFlag ) {
                    // Speed-up pauses during damage, and releasing the stick drops back to base
                    // speed.
                    m_speedUpTimer.Update();
                }
            } else {
                // タッチが止まったらタイマーをリセットする.
                m_speedUpTimer.Reset();
            }

                // 入力情報をリセット.
            CurrentInput.Reset();
            // プレイヤーの入力状態を取得.
            CurrentInput.IsPress       = m_moveController.IsDown();
            // Input is rebuilt from scratch each frame, and the flags stay 0 while the stick is
            // idle.
            CurrentInput.CenterPosition = m_moveController.CenterPosition;
                // 押されていたら.
            if( m_moveController.IsDown() && m_moveController.Magnitude > 0f ) {
                Vector3         direction = m_moveController.Direction;
                // Angle between up and the stick direction, converted to degrees from what
                // GameUtility.GetRadian returns.
                float           angle = GameSystem.GameUtility.GetRadian( Vector3.up, direction ) * Mathf.Rad2Deg;

                for( int i = 0; i < ANGLE_INFOS.Length; ++i ) {
                    float       checkAngle      = ANGLE_INFOS[i].Angle;
                    // 右が360で左が-でやってる為.
                    //      ( -30 < x <= 30 ) -> ( 330 < x <= 360 ) に変更する.
                    float       value           = checkAngle < ANGLE_RANGE_HALF && angle > 180f ? -( 360f - angle ) : angle;

                    // For example, 330° becomes −30° for the Up check (because 0 < 67.5) and fits
                    // [−67.5, 67.5]. It stays 330° for the Left check and fits [202.5, 337.5], so
                    // Up and Left are both set. 45° sets Up and Right; 0° sets only Up.
                    if( value >= checkAngle - ANGLE_RANGE_HALF && value <= checkAngle + ANGLE_RANGE_HALF ) {
                        CurrentInput.DirectionFlags   |= ANGLE_INFOS[i].DirectionFlags;
                    }
                }
            }
        }

        /// <summary>
        /// Ignores finish events outside Crash, such as one arriving after a Restart.
        /// </summary>
        private void OnFinishScaleDownOfCrash() {
            if( m_fsmState.IsCurrent( State_Crash ) == false ) {
                return;
            }
            m_fsmState.ChangeState( State_Deactive );
        }

        #endregion

        #region State
        /// <summary>
        /// Clears and registers the three states; this runs in Awake, before Start's first
        /// ChangeState.
        /// </summary>
        private void RegistryState() {
            m_fsmState.Reset();
            m_fsmState.Registry( State_Action, State_Action_Begin, State_Action_End );
            m_fsmState.Registry( State_Crash, State_Crash_Begin, State_Crash_End );
            m_fsmState.Registry( State_Deactive, State_Deactive_Begin, State_Deactive_End );
        }

        /// <summary>
        /// Re-enables collision and starts from base speed with empty input.
        /// </summary>
        private void State_Action_Begin() {
            // 有効な状態.
            this.ObjCollision.enabled   = true;
            // 有効になった時にタイマーをリセットしておく.
            m_speedUpTimer.Reset();
                // 入力情報をリセット.
            this.CurrentInput.Reset();
        }
        private void State_Action() {
            // 移動.
            Move();
            // ダメージを受けた時の演出.
            if( this.DamageFlag ) {
                UpdateDamageEffect();
            }
        }
        /// <summary>
        /// Leaving Action turns collision off and clears damage, invincibility and input, so Crash
        /// and Deactive run without them.
        /// </summary>
        private void State_Action_End() {
            this.ObjCollision.enabled   = false;
            this.DamageFlag = false;
            this.Invincible = false;
            // 入力情報をリセット.
            this.CurrentInput.Reset();
        }

        /// <summary>
        /// Rewinds and plays both crash tweens; the scale tween's finish ends the crash.
        /// </summary>
        private void State_Crash_Begin() {
            // 衝突演出.
            m_crashTweenRot.enabled   = true;
            m_crashTweenRot.ResetToBeginning();
            m_crashTweenScale.enabled = true;
            m_crashTweenScale.ResetToBeginning();
        }
        private void State_Crash() {

        }
        private void State_Crash_End() {
        }

        /// <summary>
        /// Deactive only announces the crash; nothing shown leaves this state except Restart.
        /// </summary>
        private void State_Deactive_Begin() {
            m_onCrashed();
        }
        private void State_Deactive() {

        }
        private void State_Deactive_End() {

        }

        #endregion
    }
}
