/*
 * Drives one wandering hamster sprite through a finite-state machine. Awake registers each state's
 * per-frame callback with its begin and end callbacks, and Update runs whichever state is current.
 * Idle, Move, MoveForEat and Eat form the calm cycle. While GameShake.IsShaking holds, the hamster
 * enters Shaking and may stick to a font dot (Font); after shaking, or after a timed ResetText, it
 * slows in Friction back to Idle. Public calls such as Touch, AutoOrder, ForceChangeEatState and
 * Death switch states from outside, and Ghost floats the sprite upward, fades it and destroys the
 * object. One Timer, one heading, one speed and one target position are shared, and the begin
 * callbacks that need them set them.
 */
namespace Character
{
    using System.Collections.Generic;
    using GameSystem;
    using Hamster;
    using NGUICustom;
    using Norm;
    using SaveSystem;
    using Vallara;
    using UnityEngine;



    //------------------------------------------------------------------------------
    /// <summary>
    /// 人工無脳
    /// </summary>
    public class HamsterAI : MonoBehaviour
    {
        // ハムスターが死んだときのイベント
        public event System.Action<HamsterAI> OnDeath = (ai) => {};

        // 移動時の摩擦
        private const float FRICTION = 0.9f;

        // 停止する速度のしきい値
        private const float STOP_THRESHOLD = 0.1f;

        // デフォルトのリセット移動時間
        private const float DEFAULT_RESET_MOVE_TIME = 1.0f;

        // フォント移動時のdepthの差分
        private const int FONT_SPRITE_DEPTH = 10;

        // ゴースト移動時のdepthの差分
        private const int GHOST_SPRITE_DEPTH = 20;

        // 暴れているときの移動スピードの最低値
        private const float SHAKING_MOVE_SPEED_MIN = 15.0f;

        // 暴れているときの移動スピードの最大値
        private const float SHAKING_MOVE_SPEED_MAX = 35.0f;

        // 跳ね返る角度
        private const float BOUND_ANGLE = 60.0f;

        // 移動する範囲の角度
        private const float MOVE_ANGLE_RANGE = 15.0f;

        // 最低移動距離の割合
        private const float MOVE_MIN_DISTANCE_PER = 0.5f;



        #region 変数

        // スプライトのゲームオブジェクト
        [SerializeField]
        private GameObject m_spriteObject = null;



        // スプライト
        private UISprite m_sprite = null;



        // 暴れているときの移動スピード
        private float m_shakeSpeed = 0.0f;

        // 目的地との距離
        private float m_targetSqrDistance = 0.0f;

        // 現在のフォント情報
        private HamFontInformation m_currentFontInfo = null;

        // デフォルトの表示色
        private Color m_defaultSpriteColor = default(Color);

        // デフォルトの表示深度
        private int m_defaultSpriteDepth = 0;

        // ゴースト動作用のスピード
        private float m_ghostSwingValue = 0.0f;

        // ゴースト動作用の角度
        private float m_ghostSwingAngle = 0.0f;

        // ゴースト動作用の中心位置
        private float m_ghostSwingCenterPos = 0.0f;

        // シェイク時のスプライト名
        [SerializeField]
        private string m_shakeSpriteName = string.Empty;



        // フォント時のスプライト名
        [SerializeField]
        private string m_fontSpriteName = string.Empty;

        // 自動整列時のスピード
        [SerializeField]
        private float m_autoOrderSpeed = 20.0f;



        // Idle時の情報
        [SerializeField]
        private IdleInfo m_idleInfo = new IdleInfo();

        // 移動時の情報
        [SerializeField]
        private MoveInfo m_moveInfo = new MoveInfo();

        // 食事時の情報
        [SerializeField]
        private EatInfo m_eatInfo = new EatInfo();

        // タッチ時の情報
        [SerializeField]
        private TouchInfo m_touchInfo = new TouchInfo();

        // ゴースト時の情報
        [SerializeField]
        private GhostInfo m_ghostInfo = new GhostInfo();



        // 移動方向
        private Vector3 m_moveDirection = Vector3.right;

        // 移動速度
        private float m_moveSpeed = 1.0f;



        // ステートマシン
        private FSMState m_fsmState = new FSMState();

        // 時間
        private Timer m_timer = new Timer();

        // 移動目標の座標
        private Vector3 m_targetPosition = Vector3.zero;

        #endregion



        #region プロパティ

        // ハムスターの名前
        public string HamsterName { get; set; }



        // 位置
        private Vector3 Position
        {
            // Reads and writes localPosition, so all movement below is in the parent's space, and
            // the field limits from GameFixedValue are compared against these local values.
            get
            {
                return this.transform.localPosition;
            }
            set
            {
                this.transform.localPosition = value;
            }
        }

        // 向き
        public EDir Direction
        {
            get
            {
                // A positive x scale reads as Left, and a zero or negative one reads as Right,
                // which matches the sign flips in the setter.
                return (0 < this.transform.localScale.x) ? EDir.Left : EDir.Right;
            }
            set
            {
                Vector3 scale = this.transform.localScale;

                // The setter negates scale.x only when its sign disagrees with the requested
                // direction, so setting the same direction twice changes nothing. For example,
                // scale.x of -2 with Left becomes 2, and a later Left keeps 2.
                if ((value == EDir.Left) && (scale.x <= 0))
                {
                    scale.x = -scale.x;
                    this.transform.localScale = scale;
                }
                else if ((value == EDir.Right) && (0 < scale.x))
                {
                    scale.x = -scale.x;
                    this.transform.localScale = scale;
                }
            }
        }



        // アニメーションのコンポーネント
        private UISpriteAnimation AnimationComponent
        {
            get
            {
                // Each access looks up the UISpriteAnimation on the sprite's object and adds one
                // if none is there. Callers never get null, but several accesses in one method
                // repeat the lookup.
                UISpriteAnimation animation = m_sprite.gameObject.GetComponent<UISpriteAnimation>();
                return (animation != null) ? animation : m_sprite.gameObject.AddComponent<UISpriteAnimation>();
            }
        }

        // アニメーションのコンポーネント
        private UISpriteAnimationDetail AnimationDetailComponent
        {
            get
            {
                // Uses the same lookup-or-add as above for UISpriteAnimationDetail, which plays
                // the list-based idle, move and auto-order animations.
                UISpriteAnimationDetail animation = m_sprite.gameObject.GetComponent<UISpriteAnimationDetail>();
                return (animation != null) ? animation : m_sprite.gameObject.AddComponent<UISpriteAnimationDetail>();
            }
        }

        #endregion



        #region 列挙型

        // 向きの定義
        public enum EDir
        {
            Left,
            Right
        }

        // 死んだ際の定義
        public enum EDieType
        {
            /// <summary>
            /// Dead and Kill each raise their own saved counter in UpdateDeadCount; Bomb raises
            /// none.
            /// </summary>
            Dead,       // 爆死
            Kill,       // 餌食
            Bomb        // 撃破
        }

        #endregion



        #region シリアライズクラス

        // Idle時の情報クラス
        [System.Serializable]
        private class IdleInfo
        {
            #region 変数
            // スプライト名
            [SerializeField]
            private string m_spriteName = string.Empty;

            // アニメーション情報リスト
            [SerializeField]
            private List<AnimationDetailScript> m_animationList = new List<AnimationDetailScript>();



            // Idle終了から次のIdleに入るまでの時間の最小値
            [SerializeField]
            private float m_waitTimeMin = 1.0f;

            // Idle終了から次のIdleに入るまでの時間の最大値
            [SerializeField]
            private float m_waitTimeMax = 10.0f;
            #endregion

            #region プロパティ
            // スプライト名
            public string SpriteName
            {
                get
                {
                    return m_spriteName;
                }
            }

            // アニメーション情報リスト
            public List<AnimationDetailScript> AnimationList
            {
                get
                {
                    return m_animationList;
                }
            }



            // 次のIdleに入る時間
            public float WaitTime
            {
                get
                {
                    // Random.Range on floats includes both ends, so with the defaults 1 and 10 the
                    // wait is any value from 1 to 10. Equal bounds skip the call and return the
                    // minimum.
                    return (m_waitTimeMin != m_waitTimeMax) ? Random.Range(m_waitTimeMin, m_waitTimeMax) : m_waitTimeMin;
                }
            }
            #endregion
        }

        // 移動時の情報クラス
        [System.Serializable]
        private class MoveInfo
        {
            #region 変数
            // スプライト情報
            [SerializeField]
            private AnimationDetailScript m_animation = new AnimationDetailScript();

            // 移動=> Idle時の確率
            [SerializeField]
            private int m_rate = 10;



            // 移動速度の最小値
            [SerializeField]
            private float m_speedMin = 1.0f;

            // 移動速度の最大値
            [SerializeField]
            private float m_speedMax = 5.0f;

            // 目的地の範囲
            [SerializeField]
            private float m_targetRange = 300.0f;
            #endregion

            #region プロパティ
            // スプライト情報
            public AnimationDetailScript Animation
            {
                get
                {
                    return m_animation;
                }
            }

            // 移動 => Idle時の確率
            public int Rate
            {
                get
                {
                    // This is the percent chance, out of 100, that an expired idle timer turns
                    // into a Move; see StartIdleAnimation.
                    return m_rate;
                }
            }



            // 移動速度の最小値
            public float SpeedMin
            {
                get
                {
                    return m_speedMin;
                }
            }

            // 移動速度の最大値
            public float SpeedMax
            {
                get
                {
                    return m_speedMax;
                }
            }



            // 目的地の範囲
            public float TargetRange
            {
                get
                {
                    return m_targetRange;
                }
            }
            #endregion
        }

        // エサを食べている間の情報クラス
        [System.Serializable]
        private class EatInfo
        {
            #region 変数
            // スプライト名
            [SerializeField]
            private string m_spriteName = string.Empty;

            // エサを食べている間の時間
            [SerializeField]
            private float m_time = 4.7f;

            // 食事時のアニメーションフレーム数
            [SerializeField]
            private int m_animationFrame = 10;



            // 移動速度
            [SerializeField]
            private float m_moveSpeed = 5.0f;



            // エサを食べる距離の最小値
            [SerializeField]
            private float m_eatDistanceMin = 50.0f;

            // エサを食べる距離の最大値
            [SerializeField]
            private float m_eatDistanceMax = 150.0f;
            #endregion

            #region プロパティ
            // スプライト名
            public string SpriteName
            {
                get
                {
                    return m_spriteName;
                }
            }

            // 食べている間の時間
            public float Time
            {
                get
                {
                    return m_time;
                }
            }

            // 食事時のアニメーションフレーム数
            public int AnimationFrame
            {
                get
                {
                    return m_animationFrame;
                }
            }



            // 移動速度
            public float MoveSpeed
            {
                get
                {
                    return m_moveSpeed;
                }
            }



            // 食べる距離
            public float SqrDistance
            {
                get
                {
                    // A new distance is drawn on every read, then squared so callers can compare
                    // it with sqrMagnitude without a square root. The defaults 50 to 150 give 2500
                    // to 22500.
                    float distance = (m_eatDistanceMin != m_eatDistanceMax) ? Random.Range(m_eatDistanceMin, m_eatDistanceMax) : m_eatDistanceMin;

                    return distance * distance;
                }
            }
            #endregion
        }

        // タッチされいる間の情報クラス
        [System.Serializable]
        private class TouchInfo
        {
            #region 変数
            // スプライト名
            [SerializeField]
            private string m_spriteName = string.Empty;

            // 死ぬまでの時間
            [SerializeField]
            private float m_deathTime = 1.0f;

            // タッチ時のアニメーションフレーム数
            [SerializeField]
            private int m_animationFrame = 20;
            #endregion

            #region プロパティ
            // スプライト名
            public string SpriteName
            {
                get
                {
                    return m_spriteName;
                }
            }

            // 死ぬまでの時間
            public float DeathTime
            {
                get
                {
                    return m_deathTime;
                }
            }

            // タッチ時のアニメーションフレーム数
            public int AnimationFrame
            {
                get
                {
                    return m_animationFrame;
                }
            }
            #endregion
        }

        // 幽霊になっているときの情報クラス
        [System.Serializable]
        private class GhostInfo
        {
            #region 変数
            // スプライト名
            [SerializeField]
            private string m_spriteName = string.Empty;

            // 幽霊になったまま消えるまでの時間
            [SerializeField]
            private float m_time = 7.0f;



            // 移動速度
            [SerializeField]
            private float m_speed = 0.5f;

            // 揺れ動く時間
            [SerializeField]
            private float m_swingTime = 1.5f;

            // 揺れ動く度合い
            [SerializeField]
            private float m_swingRange = 15.0f;
            #endregion

            #region プロパティ
            // スプライト名
            public string SpriteName
            {
                get
                {
                    return m_spriteName;
                }
            }

            // 幽霊になったまま消えるまでの時間
            public float Time
            {
                get
                {
                    return m_time;
                }
            }



            // 移動速度
            public float Speed
            {
                get
                {
                    return m_speed;
                }
            }

            // 揺れ動く時間
            public float SwingTime
            {
                get
                {
                    // Falls back to 1 for zero or negative values, because State_Ghost_Begin
                    // divides 360 by this. The default 1.5 gives 240 degrees of sway per second.
                    return (m_swingTime > 0) ? m_swingTime : 1.0f;
                }
            }

            // 揺れ動く度合い
            public float SwingRange
            {
                get
                {
                    return m_swingRange;
                }
            }
            #endregion
        }

        // アニメーションの詳細情報クラス
        [System.Serializable]
        private class AnimationDetailScript
        {
            #region 変数
            // アニメーションの情報リスト
            [SerializeField]
            private List<SpriteAnimationInformation> m_animeList = new List<SpriteAnimationInformation>();

            // ループするか否か
            [SerializeField]
            private bool m_loop = true;
            #endregion

            #region プロパティ
            // アニメーションの情報リスト
            public List<SpriteAnimationInformation> AnimeList
            {
                get
                {
                    return m_animeList;
                }
            }

            // ループするか否か
            public bool Loop
            {
                get
                {
                    return m_loop;
                }
            }
            #endregion
        }

        #endregion



        #region メソッド

        #region Unity組み込み
        /// <summary>
        /// Order matters here. The states must be registered and m_sprite fetched before
        /// ChangeState(State_Idle), because Idle's begin callback calls ChangeSprite on m_sprite.
        /// The shaking speed is drawn once per hamster, between 15 and 35, and is reused by Shaking
        /// and ResetText.
        /// </summary>
        void Awake()
        {
            RegistryState();

            // メンバ変数の初期化
            VallaraDebug.NullAssert(m_spriteObject, "Not set m_spriteObject!");
            m_sprite = m_spriteObject.GetComponent<UISprite>();
            VallaraDebug.NullAssert(m_sprite, "Not found UISprite component!");
            m_shakeSpeed = Random.Range(SHAKING_MOVE_SPEED_MIN, SHAKING_MOVE_SPEED_MAX);
            // The initial heading is random. Direction is then made to face its x sign, and Move
            // later turns from this heading rather than picking a fresh one.
            m_moveDirection = GameUtility.GetRandomDirectionXY();

            // 向きの初期化
            Direction = (m_moveDirection.x <= 0) ? EDir.Left : EDir.Right;

            // 初期状態をIdleに変更
            m_fsmState.ChangeState(State_Idle);
        }

        /// <summary>
        /// HamsterName is read here and not in Awake, so whoever spawns the hamster must assign it
        /// before its first Start. The matching HamsterInformation then swaps the sprite's atlas.
        /// </summary>
        void Start()
        {
            // アトラスを変更
            HamsterInformation info = Singleton<HamsterTable>.Instance.GetInformation(this.HamsterName);
            VallaraDebug.NullAssert(info, "Not found " + typeof(HamsterInformation));
            info.ChangeAtlas(m_sprite);
        }

        void Update()
        {
            // All behaviour runs through the state machine's current callback; LateUpdate does
            // nothing.
            m_fsmState.Update();
        }

        void LateUpdate()
        {

        }

		/// <summary>
		/// Disabling a hamster that is a ghost, or about to become one, destroys it outright, so a
		/// fading ghost never resumes when re-enabled.
		/// </summary>
		void OnDisable()
		{
			// ゴーストの時にオブジェクトが非アクティブなら削除
            if (m_fsmState.IsCurrentOrNext(State_Ghost))
            {
                Destroy(this.gameObject);
            }
		}

		/// <summary>
		/// Removing this hamster from both global lists keeps either list from holding a destroyed
		/// hamster, whatever state it was in when destroyed.
		/// </summary>
		void OnDestroy()
		{
            // 個体削除
            GameVariable.TouchHamsterAIs.Remove(this);
            GameVariable.SpawnHamsterAIs.Remove(this);
		}
        #endregion



        #region ハムスター外部操作情報
        // 位置を設定する
        public void SetPosition(Vector2 i_pos)
        {
            // The input is clamped into the field rectangle. Because the result is a Vector2, the
            // assignment sets local z to 0.
            this.transform.localPosition = ClampInFieldPosition(i_pos);
        }

        // Idle状態に強制変更する
        public void ForceChangeIdleState()
        {
            m_fsmState.ChangeState(State_Idle);
        }

        // エサを食べる状態に強制変更する
        public void ForceChangeEatState(List<Vector3> i_targetPosList)
        {
            // A null or empty list returns without changing state, so the hamster carries on with
            // what it was doing.
            if ((i_targetPosList == null) || (0 >= i_targetPosList.Count))
            {
                return;
            }

            // Scans all foods by squared distance, and the strict less-than keeps the first of
            // equally near foods. For example, a hamster at (0,0) with foods at (30,40) and (10,0)
            // sees 2500 and 100 and picks (10,0).
            float minSqrLength = float.MaxValue;
            Vector3 hamsterPos = this.transform.localPosition;

            // 最も近いエサの位置を選択
            i_targetPosList.ForEach(pos =>
            {
                float sqrLength = (hamsterPos - pos).sqrMagnitude;

                // 最も近い場合は目標位置をセット
                if (sqrLength < minSqrLength)
                {
                    minSqrLength = sqrLength;
                    m_targetPosition = pos;
                }
            });

            // MoveForEat and Eat never check GameShake, so a feeding hamster ignores shaking until
            // Eat hands over to Idle.
            m_fsmState.ChangeState(State_MoveForEat);
        }
        #endregion



        #region ハムスター死亡処理関連
        // フォント中
        public bool IsFont()
        {
            return m_fsmState.IsCurrent(State_Font);
        }

        /// <summary>
        /// The death is counted before the switch to Ghost. Because CanDeath refuses a ghost, a
        /// second Death call changes nothing, so each accepted death is counted once. Lock is set
        /// only after Ghost has been entered.
        /// </summary>
        public void Death(EDieType i_dieType)
        {
            // 死んだ際の処理
            if (CanDeath())
            {
                // 死亡カウントを更新
                UpdateDeadCount(i_dieType);

                // 死んだ際の処理
                m_fsmState.ChangeState(State_Ghost);
                m_fsmState.Lock = true;
            }
        }

        // ハムスターが死ぬことができるか
        public bool CanDeath()
        {
            // Font中は殺せない
            if (m_fsmState.IsCurrent(State_Font) ||
                m_fsmState.IsCurrent(State_Ghost))
            {
                // Ghost is refused as well as Font, so a hamster that has already died cannot be
                // counted again or re-enter Ghost.
                return false;
            }

            // どんな状態でも死ぬ
            return true;
        }

        // 所定の位置に戻る処理
        public void ResetSpace()
        {
            ResetSpace(DEFAULT_RESET_MOVE_TIME);
        }

        // 所定の位置に戻る処理
        public void ResetSpace(float i_time)
        {
            // Ignored for ghosts. Otherwise the timer gets its duration before ResetText begins;
            // that state's begin callback calls m_timer.Reset(). ResetText then bounces at the
            // shaking speed until the timer is over and hands over to Friction.
            if (!m_fsmState.IsCurrent(State_Ghost))
            {
                m_timer.Set(i_time);
                m_fsmState.ChangeState(State_ResetText);
            }
        }

        // 部屋から脱出する処理
        public void Escape(float i_time)
        {
            if (!m_fsmState.IsCurrent(State_Ghost))
            {
                // The shaking sprite is set here, and ResetSpace then starts the timed bounce.
                // Neither ResetText nor Friction changes the sprite, so it stays until Idle's
                // begin callback replaces it.
                ChangeSprite(m_shakeSpriteName);
                ResetSpace(i_time);
            }
        }
        #endregion



        #region ハムスター動作変更処理
        // ハムスターの動作停止
        public void StopMove()
        {
            // Only the two free-bouncing states are cut short. Friction then decays the current
            // speed, so the hamster coasts to a stop instead of halting at once.
            if (m_fsmState.IsCurrent(State_Shaking) || m_fsmState.IsCurrent(State_ResetText))
            {
                m_fsmState.ChangeState(State_Friction);
            }
        }

        // 自動でフォント位置に移動
        public void AutoOrder()
        {
            // Refused while the hamster is, or is about to be, a font dot, while it is already
            // travelling to one, or once the text is complete.
            if (!m_fsmState.IsCurrentOrNext(State_Font) &&              // フォント中ではない
                !m_fsmState.IsCurrent(State_AutoOrder) &&               // まだ自動移動中ではない
                !Singleton<CharacterFontTable>.Instance.IsCompleteText()      // フォントが完成していない
                )
            {
                m_fsmState.ChangeState(State_AutoOrder);
            }
        }

        // タッチ処理
        public void Touch()
        {
            // Touch can start from any other state, such as Shaking or Eat, and the touch timer
            // then decides whether the hamster dies.
            if (!m_fsmState.IsCurrent(State_AutoOrder) &&       // 自動整列中ではない
                !m_fsmState.IsCurrent(State_Font))              // フォントになっていない
            {
                m_fsmState.ChangeState(State_Touch);
            }
        }

        // タッチを離した時の処理
        public void ReleaseTouch()
        {
            // Only matters while still in Touch; once the death timer has moved the hamster to
            // Ghost, releasing does nothing.
            if (m_fsmState.IsCurrent(State_Touch))
            {
                m_fsmState.ChangeState(State_Idle);
            }
        }
        #endregion

        #endregion



        #region 内部処理

        #region ステート管理

        // ステートの生成
        private void RegistryState()
        {
            // ステート設定
            m_fsmState.Reset();
            // Each state is registered under its per-frame callback, which IsCurrent and
            // ChangeState also use as the key, together with begin and end callbacks. Shaking,
            // ResetText and Ghost pass null as the end callback, so leaving them restores nothing.
            m_fsmState.Registry(State_Idle, State_Idle_Begin, State_Idle_End);
            m_fsmState.Registry(State_Move, State_Move_Begin, State_Move_End);
            m_fsmState.Registry(State_MoveForEat, State_MoveForEat_Begin, State_MoveForEat_End);
            m_fsmState.Registry(State_Eat, State_Eat_Begin, State_Eat_End);

            m_fsmState.Registry(State_Shaking, State_Shaking_Begin, null);
            m_fsmState.Registry(State_ResetText, State_ResetText_Begin, null);

            m_fsmState.Registry(State_AutoOrder, State_AutoOrder_Begin, State_AutoOrder_End);
            m_fsmState.Registry(State_Font, State_Font_Begin, State_Font_End);
            m_fsmState.Registry(State_Touch, State_Touch_Begin, State_Touch_End);

            m_fsmState.Registry(State_Ghost, State_Ghost_Begin, null);
        }
        #endregion



        #region 表示処理
        // Spriteの切り替え
        private void ChangeSprite(string i_spriteName)
        {
            // NULLチェック
            VallaraDebug.NullAssert(m_sprite, "Invalid m_sprite!");

            // スプライトを切り替える
            m_sprite.spriteName = i_spriteName;
            // MakePixelPerfect resizes the widget to the new sprite's size. Disabling
            // UISpriteAnimation afterwards stops it from cycling frames over the sprite just set.
            m_sprite.MakePixelPerfect();

            // アニメーションを無効にする
            this.AnimationComponent.enabled = false;
        }

        // アニメーションの切り替え
        private void ChangeAnimation(string i_animationName, int i_framesPerSecond, bool i_loopFlag)
        {
            // NULLチェック
            VallaraDebug.NullAssert(m_sprite, "Invalid m_sprite!");
            VallaraDebug.NullAssert(m_sprite.atlas, "Invalid m_sprite!");

            // アニメーションの設定
            this.AnimationComponent.enabled = true;
            // namePrefix selects the frames by name, framesPerSecond sets the speed and loop
            // decides whether the frames repeat. ResetToBeginning restarts the reused component so
            // it does not carry on from an earlier sequence.
            this.AnimationComponent.namePrefix = i_animationName;
            this.AnimationComponent.framesPerSecond = i_framesPerSecond;
            this.AnimationComponent.loop = i_loopFlag;
            this.AnimationComponent.ResetToBeginning(0);
        }
        #endregion



        #region 移動処理
        // 移動可能エリア内に補正
        private Vector2 ClampInFieldPosition(Vector2 i_pos)
        {
            // Each axis is clamped separately: if maxPos.x were 400, an x of 450 would become 400
            // while an in-range y is left alone. The result is two-dimensional, so writing it to
            // Position sets z to 0.
            Vector2 minPos = GameFixedValue.MinFieldPosition;
            Vector2 maxPos = GameFixedValue.MaxFieldPosition;

            Vector2 retPos = new Vector2();

            retPos.x = Mathf.Clamp(i_pos.x, minPos.x, maxPos.x);
            retPos.y = Mathf.Clamp(i_pos.y, minPos.y, maxPos.y);

            return retPos;
        }

        // 限界位置かの判定
        private bool IsLimitPosition(Vector2 i_pos)
        {
            // The comparisons include the edges, so a point lying exactly on an edge, such as one
            // just produced by ClampInFieldPosition, counts as a limit.
            Vector2 minPos = GameFixedValue.MinFieldPosition;
            Vector2 maxPos = GameFixedValue.MaxFieldPosition;

            // 範囲外か
            if ((i_pos.x <= minPos.x) ||
                (i_pos.x >= maxPos.x) ||
                (i_pos.y <= minPos.y) ||
                (i_pos.y >= maxPos.y)
                )
            {
                return true;
            }

            return false;
        }

        // 跳ね返る角度を取得
        private Vector2 GetBoundDirection(Vector2 i_pos)
        {
            Vector2 minPos = GameFixedValue.MinFieldPosition;
            Vector2 maxPos = GameFixedValue.MaxFieldPosition;

            // Later checks overwrite earlier ones, so at a corner the y edges win: x at or beyond
            // maxPos.x together with y at or below minPos.y gives up. An interior point keeps
            // right. The inward direction is then passed with a range of plus or minus 60 degrees
            // to pick a random bounce heading.
            Vector2 dir = Vector2.right;

            if (i_pos.x <= minPos.x)
            {
                dir = Vector2.right;
            }

            if (i_pos.x >= maxPos.x)
            {
                dir = -Vector2.right;
            }

            if (i_pos.y <= minPos.y)
            {
                dir = Vector2.up;
            }

            if (i_pos.y >= maxPos.y)
            {
                dir = -Vector2.up;
            }

            return GameUtility.GetRandomDirectionXY(dir, -BOUND_ANGLE, BOUND_ANGLE);
        }
        #endregion


        #region Idle処理
        // 動作Idleアニメーション開始イベント
        private void StartIdleAnimation()
        {
            // 移動するか
            int percent = Random.Range(0, 100);

            // Random.Range on ints excludes the maximum, so percent runs from 0 to 99. With the
            // default Rate of 10, 10 of the 100 values start a Move; a Rate of 100 or more always
            // moves, and 0 or less never does.
            if (percent < m_moveInfo.Rate)
            {
                m_fsmState.ChangeState(State_Move);

                return;
            }

            // アニメーションが存在しない場合は開始しない
            if (m_idleInfo.AnimationList.Count <= 0) { m_timer.Set(m_idleInfo.WaitTime); return; }

            // アニメーションを決定
            int animationIndex = Random.Range(0, m_idleInfo.AnimationList.Count);
            // With no idle animations the timer is simply rearmed above. Otherwise one list is
            // picked uniformly from 0 to Count-1, and the finish handler attached after SetList
            // rearms the timer when that animation ends.
            var anime = m_idleInfo.AnimationList[animationIndex];

            // アニメーションを開始
            this.AnimationDetailComponent.SetList(anime.AnimeList, anime.Loop);

            // ループしない場合は終了時にイベントを呼ぶ
            this.AnimationDetailComponent.OnFinishAnimation += this.FinishIdleAnimation;
        }

        /// <summary>
        /// Rearms the idle timer only while still Idle, so the next roll in StartIdleAnimation
        /// comes after another WaitTime. The handler then detaches itself, so each animation start
        /// leaves at most one subscription.
        /// </summary>
        private void FinishIdleAnimation()
        {
            // Idle中ならタイマーを再開させる
            if (m_fsmState.IsCurrent(State_Idle))
            {
                // 一定時間後にIdle開始
                m_timer.Set(m_idleInfo.WaitTime);
            }

            // イベントを解除
            this.AnimationDetailComponent.OnFinishAnimation -= this.FinishIdleAnimation;
        }
        #endregion



        #region ゲームスコア処理

        // 死亡カウントの更新
        private void UpdateDeadCount(EDieType i_dieType)
        {
            switch (i_dieType)
            {
                // Dead and Kill each raise a saved counter and notify NormTable; Bomb and any
                // other value change no count.
                case EDieType.Dead:

                    // 死亡カウントを加算
                    Singleton<SaveVariable>.Instance.DeadSearchHamsterCount++;
                    Singleton<NormTable>.Instance.UpdateNorm_DeadHamster();
                    break;

                case EDieType.Kill:

                    // 死亡カウントを加算
                    Singleton<SaveVariable>.Instance.PlayerKilledHamsterCount++;
                    Singleton<NormTable>.Instance.UpdateNorm_KillHamster();
                    break;

                case EDieType.Bomb:

                    // 変動無し
                    break;

                default:

                    // 変動無し
                    break;
            }
        }

        #endregion

        #endregion



        #region ステート処理

        // Idle開始処理
        void State_Idle_Begin()
        {
            // スプライトの切り替え
            ChangeSprite(m_idleInfo.SpriteName);

            // 一定時間後にIdle開始
            m_timer.Set(m_idleInfo.WaitTime);

            // タイマー終了イベント開始
            m_timer.OnOver += this.StartIdleAnimation;
        }
        // Idle中
        void State_Idle()
        {
            // 暴れている場合
            if (GameShake.IsShaking)
            {
                // Shaking is checked before the timer ticks, so it takes priority over a pending
                // idle animation.
                m_fsmState.ChangeState(State_Shaking);

                return;
            }

            // タイマーを停止・更新
            m_timer.Update();
        }
        // Idle終了処理
        void State_Idle_End()
        {
            // Detaching here pairs with the += in State_Idle_Begin and StartIdleAnimation. Without
            // it, every later Idle entry would add another StartIdleAnimation to OnOver, and a
            // single expiry would roll several times.
            this.AnimationDetailComponent.Stop();
            // タイマー終了イベント停止
            m_timer.OnOver -= this.StartIdleAnimation;
            this.AnimationDetailComponent.OnFinishAnimation -= this.FinishIdleAnimation;
        }

        // 移動開始処理
        void State_Move_Begin()
        {
            // 移動方向の決定
            m_moveDirection = GameUtility.GetRandomDirectionXY(m_moveDirection, -MOVE_ANGLE_RANGE, MOVE_ANGLE_RANGE);

            // 目的地の決定（移動範囲の割合は変更させてみる）
            float perValue = Random.Range(MOVE_MIN_DISTANCE_PER, 1.0f);
            // The heading has just been turned from the previous one within plus or minus 15
            // degrees. The target lies 0.5 to 1 times TargetRange along it, for example 150 to 300
            // units with the default 300.
            m_targetPosition = Position;
            m_targetPosition += (m_moveDirection * perValue) * m_moveInfo.TargetRange;

            // 向きの切り替え
            Direction = (Position.x >= m_targetPosition.x) ? EDir.Left : EDir.Right;

            // 移動アニメーションを開始
            this.AnimationDetailComponent.SetList(m_moveInfo.Animation.AnimeList, m_moveInfo.Animation.Loop);

            // エサを食べれるかチェック用の距離を取得
            m_targetSqrDistance = m_eatInfo.SqrDistance;

            // 移動速度の決定
            m_moveSpeed = Random.Range(m_moveInfo.SpeedMin, m_moveInfo.SpeedMax);
        }
        // 移動中
        void State_Move()
        {
            // 暴れている場合
            if (GameShake.IsShaking)
            {
                m_fsmState.ChangeState(State_Shaking);

                return;
            }

            // 即移動
            Vector3 movePos = Vector3.MoveTowards(this.transform.localPosition, m_targetPosition, m_moveSpeed);

            // 限界値チェック
            bool isLimitPosition = IsLimitPosition(movePos);

            // 跳ね返る
            if (isLimitPosition)
            {
                // The step is m_moveSpeed units per frame, with no deltaTime scaling. Hitting an
                // edge stores a bounce heading that the next Move turns from.
                m_moveDirection = GetBoundDirection(movePos);
            }

            // 限界値に到達 or エサがある場合は抜ける
            if (isLimitPosition || (movePos - m_targetPosition).sqrMagnitude <= m_targetSqrDistance)
            {
                // Arrival uses the eat radius drawn in the begin callback, so with the defaults
                // the move ends within 50 to 150 units of the target. If the target starts nearer
                // than that radius, the move lasts one frame. The position is still written after
                // ChangeState, so that frame's step is kept.
                m_fsmState.ChangeState(State_Idle);
            }

            // 位置補正して移動（念のため）
            Position = ClampInFieldPosition(movePos);
        }
        // 移動終了処理
        void State_Move_End()
        {
            this.AnimationDetailComponent.Stop();
        }

        // エサを食べに行く移動開始処理
        void State_MoveForEat_Begin()
        {
            // 向きの切り替え
            Direction = (Position.x >= m_targetPosition.x) ? EDir.Left : EDir.Right;

            // 移動アニメーションを開始
            this.AnimationDetailComponent.SetList(m_moveInfo.Animation.AnimeList, m_moveInfo.Animation.Loop);

            // エサを食べれるかチェック用の距離を取得
            m_targetSqrDistance = m_eatInfo.SqrDistance;

            // 移動速度の決定
            m_moveSpeed = m_eatInfo.MoveSpeed;
        }
        // エサを食べに行く移動中
        void State_MoveForEat()
        {
            // 即移動
            Vector3 movePos = Vector3.MoveTowards(this.Position, m_targetPosition, m_moveSpeed);

            // 限界値 or エサがある場合は抜ける
            if (IsLimitPosition(movePos) || (movePos - m_targetPosition).sqrMagnitude <= m_targetSqrDistance)
            {
                // Ends in Eat both on arrival and on reaching a field edge, so a hamster stopped
                // by the edge eats where it stands.
                m_fsmState.ChangeState(State_Eat);
            }

            // 位置補正して移動（念のため）
            Position = ClampInFieldPosition(movePos);
        }
        // エサを食べに行く移動終了処理
        void State_MoveForEat_End()
        {
            this.AnimationDetailComponent.Stop();
        }

        // エサを食べる状態開始処理
        void State_Eat_Begin()
        {
            // 一定時間後にIdle開始
            m_timer.Set(m_eatInfo.Time);

            // アニメーション切り替え
            ChangeAnimation(m_eatInfo.SpriteName, m_eatInfo.AnimationFrame, true);
        }
        // エサを食べる状態中
        void State_Eat()
        {
            // Eat lasts the duration set in its begin callback, 4.7 by default. Its end callback
            // does nothing, so the looping eat animation runs until Idle's ChangeSprite disables
            // it.
            m_timer.Update();

            if (m_timer.IsOver())
            {
                m_fsmState.ChangeState(State_Idle);
            }
        }
        // エサを食べる状態終了処理
        void State_Eat_End()
        {

        }

        // 暴れている状態開始およ処理
        void State_Shaking_Begin()
        {
            // Uses the per-hamster speed drawn in Awake, and keeps whatever heading the previous
            // state left.
            ChangeSprite(m_shakeSpriteName);
            m_moveSpeed = m_shakeSpeed;
        }
        // 暴れている状態中
        void State_Shaking()
        {
            Vector3 movePos = this.Position + (m_moveDirection * m_moveSpeed);
            // The font test comes before the edge test, so a hit goes straight to Font without
            // applying the step; Font's begin callback then places the hamster on the dot.
            HamFontInformation info = Singleton<CharacterFontTable>.Instance.IsHitFont(movePos);

            // フォントに衝突した場合
            if (info != null)
            {
                m_currentFontInfo = info;
                m_fsmState.ChangeState(State_Font);

                return;
            }
            else
            {
                // 限界値チェック
                bool isLimitPosition = IsLimitPosition(movePos);

                // 跳ね返る
                if (isLimitPosition)
                {
                    // After a bounce, clamping leaves the hamster on the edge. IsLimitPosition
                    // counts the edge as a limit, but the new heading points inward, so the next
                    // step moves off it.
                    m_moveDirection = GetBoundDirection(movePos);

                    // ギリギリ限界値まで下げる
                    movePos = ClampInFieldPosition(movePos);
                }
            }

            this.Position = movePos;

            // 暴れていなかったら即跳ね返る状態へ
            if (!GameShake.IsShaking)
            {
                // When shaking stops, the hamster keeps its speed and heading, and Friction decays
                // them.
                m_fsmState.ChangeState(State_Friction);
            }
        }

        // 原点に戻る状態開始処理
        void State_ResetText_Begin()
        {
            // The duration was set by ResetSpace before the state change, and this call restarts
            // the count. The speed matches Shaking, so a reset moves as fast as that hamster's
            // shaking.
            m_timer.Reset();
            m_moveSpeed = m_shakeSpeed;
        }
        // 原点に戻る状態中
        void State_ResetText()
        {
            // 限界値チェックをしないと抜けて行ってしまうため
            Vector3 movePos = this.Position + (m_moveDirection * m_moveSpeed);

            // 限界値チェック
            bool isLimitPosition = IsLimitPosition(movePos);

            // 跳ね返る
            if (isLimitPosition)
            {
                m_moveDirection = GetBoundDirection(movePos);

                // ギリギリ限界値まで下げる
                movePos = ClampInFieldPosition(movePos);
            }

            this.Position = movePos;

            // Unlike Shaking, ResetText ignores fonts and GameShake and runs until its timer is
            // over.
            m_timer.Update();

            if (m_timer.IsOver())
            {
                m_fsmState.ChangeState(State_Friction);
            }
        }

        // 移動の摩擦処理
        void State_Friction()
        {
            // 暴れている場合は暴れる
            if (GameShake.IsShaking)
            {
                m_fsmState.ChangeState(State_Shaking);
                return;
            }

            // 摩擦
            m_moveSpeed *= FRICTION;
            // Speed is multiplied by 0.9 before each step, so from the shaking range of 15 to 35
            // it falls to 0.1 or less after 48 to 56 frames.
            Vector3 movePos = this.Position + (m_moveDirection * m_moveSpeed);

            // 限界値チェック
            bool isLimitPosition = IsLimitPosition(movePos);

            // 跳ね返る
            if (isLimitPosition)
            {
                m_moveDirection = GetBoundDirection(movePos);

                // ギリギリ限界値まで下げる
                movePos = ClampInFieldPosition(movePos);
            }

            // 停止判定
            if (m_moveSpeed <= STOP_THRESHOLD)
            {
                // The final step is still applied after switching to Idle, using movePos as
                // computed before the speed was zeroed.
                m_moveSpeed = 0.0f;
                m_fsmState.ChangeState(State_Idle);
            }

            this.Position = movePos;
        }

        // 自動整列開始処理
        void State_AutoOrder_Begin()
        {
            // フォント情報が空なら抜ける
            m_currentFontInfo = Singleton<CharacterFontTable>.Instance.GetRandomHamFont();

            // When GetRandomHamFont returns null, the hamster returns to Idle.
            if (m_currentFontInfo == null)
            {
                m_fsmState.ChangeState(State_Idle);
                return;
            }
            else
            {
                // 目標位置を決定
                int index = m_currentFontInfo.DotIndex;
                m_targetPosition = m_currentFontInfo.FontInfo.GetDotPosition(index);
                // The target keeps the hamster's own z, so MoveTowards travels only in x and y.
                m_targetPosition.z = this.transform.localPosition.z;

                // 向き決定
                Direction = (this.transform.localPosition.x >= m_targetPosition.x) ? EDir.Left : EDir.Right;

                // 移動アニメーションを開始
                this.AnimationDetailComponent.SetList(m_moveInfo.Animation.AnimeList, m_moveInfo.Animation.Loop);
            }
        }
        // 自動整列中
        void State_AutoOrder()
        {
            // Moves m_autoOrderSpeed units per frame, 20 by default. MoveTowards lands exactly on
            // the target once it is within one step, and the check of squared distance against 0.1
            // accepts anything within about 0.32 units.
            Vector3 pos = Vector3.MoveTowards(this.transform.localPosition, m_targetPosition, m_autoOrderSpeed);
            this.transform.localPosition = pos;

            // 目的位置に移動したら抜ける
            if ((pos - m_targetPosition).sqrMagnitude <= STOP_THRESHOLD)
            {
                m_fsmState.ChangeState(State_Font);
            }
        }
        // 自動整列終了処理
        void State_AutoOrder_End()
        {
            this.AnimationDetailComponent.Stop();
        }

        // フォント状態処理
        void State_Font_Begin()
        {
            // スプライトに切り替える
            ChangeSprite(m_fontSpriteName);
            // Color and depth are saved before tinting so Font's end callback can restore them;
            // they are saved even when the font info is missing.
            m_defaultSpriteColor = m_sprite.color;
            m_defaultSpriteDepth = m_sprite.depth;

            // フォント位置情報が無ければIdleに戻す
            if (m_currentFontInfo == null)
            {
                VallaraDebug.WarningLog("Not found m_currentFontInfo!");
                m_fsmState.ChangeState(State_Idle);
                return;
            }
            else
            {
                // フォントの色を変更
                int index = m_currentFontInfo.DotIndex;
                // The dot position is looked up again instead of reusing m_targetPosition, because
                // Font can be entered from Shaking, which never sets a target.
                Vector3 pos = m_currentFontInfo.FontInfo.GetDotPosition(index);
                pos.z = this.transform.localPosition.z;
                this.transform.localPosition = pos;
                m_sprite.color = m_currentFontInfo.Color;
                // Adding 10 draws font hamsters above ordinary hamsters that share the same base
                // depth.
                m_sprite.depth = m_defaultSpriteDepth + FONT_SPRITE_DEPTH;
            }
        }
        // フォント状態中
        void State_Font()
        {

        }
        // フォント状態終了処理
        void State_Font_End()
        {
            // スプライトを戻す
            m_currentFontInfo = null;
            // Clearing m_currentFontInfo means a later Font entry needs a fresh hit from Shaking
            // or a fresh pick from AutoOrder.
            m_sprite.color = m_defaultSpriteColor;
            m_sprite.depth = m_defaultSpriteDepth;
        }

        // タッチ状態開始処理
        void State_Touch_Begin()
        {
            // 一定時間後に爆発により死亡
            m_timer.Set(m_touchInfo.DeathTime);

            // タッチアニメーション切り替え
            ChangeAnimation(m_touchInfo.SpriteName, m_touchInfo.AnimationFrame, false);

            // タッチリストに加える
            GameVariable.TouchHamsterAIs.Add(this);
        }
        // タッチ状態中
        void State_Touch()
        {
            // If the touch lasts until the death timer is over, Death(Kill) counts a player kill
            // and switches to Ghost. A release before then returns the hamster to Idle through
            // ReleaseTouch, and the end callback takes it off the touch list.
            m_timer.Update();

            // タイマー終了時点になってしまったら、ゴーストに切り替える
            if (m_timer.IsOver())
            {
                // 死亡フラグをオンにする
                this.Death(EDieType.Kill);
            }
        }
        // タッチ状態終了処理
        void State_Touch_End()
        {
            // タッチリストから外す
            GameVariable.TouchHamsterAIs.Remove(this);
        }

        // ハムスター死亡時の処理
        void State_Ghost_Begin()
        {
            // 移動方向を決定
            m_moveDirection = Vector3.up;

            // 移動量を決定
            m_moveSpeed = m_ghostInfo.Speed;

            // This gives degrees per second, so one full sway takes SwingTime; for example, 1.5
            // gives 240.
            m_ghostSwingValue = 360f / m_ghostInfo.SwingTime;
            m_ghostSwingAngle = 0;
            // The sway center is fixed at the x where the hamster died, so the sine offset swings
            // around that spot instead of piling up.
            m_ghostSwingCenterPos = this.transform.localPosition.x;

            // 一定時間後に死ぬ
            m_timer.Set(m_ghostInfo.Time);

            // ゴーストに切り替え
            ChangeSprite(m_ghostInfo.SpriteName);

            // Adding 20 puts the ghost above both ordinary hamsters (+0) and font hamsters (+10)
            // that share its base depth.
            m_sprite.depth += GHOST_SPRITE_DEPTH;

            Collider collider = this.GetComponent<Collider>();
            if (collider != null)
            {
                // Destroying the collider takes the ghost out of collider-based hit tests. OnDeath
                // fires last, once the ghost is set up, and because the event starts with an empty
                // handler the call works with no subscribers.
                Destroy(collider);
            }
            // 死亡イベントを呼び出す
			this.OnDeath(this);
		}
        // ハムスター死亡時の処理
        void State_Ghost()
        {
            // 揺れ動く
            m_ghostSwingAngle += m_ghostSwingValue * Time.deltaTime;
            // 左右移動しつつ、縦移動する
            if (m_ghostSwingAngle >= 360f)
            {
                // Wrapping keeps the angle between 0 and 360 so it never grows without limit; the
                // sine is the same either way.
                m_ghostSwingAngle -= 360f;
            }
            Vector3 position = this.Position;
            // x is set from the fixed center each frame, so with SwingRange 15 it stays within 15
            // units on either side, while y climbs by Speed, 0.5 by default, every frame.
            position.x = m_ghostSwingCenterPos + Mathf.Sin(m_ghostSwingAngle * Mathf.Deg2Rad) * (m_ghostInfo.SwingRange);

            position += m_moveDirection * m_moveSpeed;
            this.Position = position;
            m_timer.Update();

            // 消えていく
            float alpha = 1.0f - m_timer.TimePercent;
            // Alpha is 1 minus the timer's TimePercent, so the ghost fades as the GhostInfo.Time
            // timer advances. Once the timer is over the object is destroyed, and OnDestroy
            // removes it from both lists.
            Color color = m_sprite.color;
            color.a = alpha;
            m_sprite.color = color;

            if (m_timer.IsOver())
            {
                // ゲームオブジェクトを削除
                Destroy(this.gameObject);
            }
        }
        #endregion
    }
}
