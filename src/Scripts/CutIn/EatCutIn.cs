/*
 * Plays a scene in which a mandragora rises, walks in, and is picked up and eaten by a hamster
 * until EndEatCutIn is called. After that the hamster moves off and the object destroys itself. A
 * state machine runs the steps in order: ComesUp, Walk, PickUp, Eating, ComeBack. Most steps wait
 * on the shared m_finishedScript flag, which OnFinishScript sets when either a position tween or
 * the hamster animation finishes. During Eating, each hamster animation frame picks a matching
 * mandragora pose, and the last frame plays a sound and may show a random message.
 */
using Sound;
using System;
using System.Collections.Generic;
using UnityEngine;
using Vallara;
using Random = UnityEngine.Random;

namespace CutIn
{
	internal class EatCutIn : CutInAction
	{
		/// <summary>リソースパス</summary>
		private const string RESOURCE_PATH = "CutIn/EatCutIn";
		
		/// <summary>ハムスターの設定</summary>
		[SerializeField] private HamsterScript m_hamsterScript = new HamsterScript();
		/// <summary>マンドラゴラの設定</summary>
		[SerializeField] private MandragoraScript m_mandragoraScript = new MandragoraScript();
		/// <summary>食べてる時間</summary>
		[SerializeField] private float m_eatTime = 4.7f;

		/// <summary>メッセージ</summary>
		[SerializeField] private List<MessageInfo> m_messageList = new List<MessageInfo>();

		/// <summary>ハムスターデータ</summary>
		[SerializeField] private GameObject m_hamsterObject;
		/// <summary>マンドラゴラデータ</summary>
		[SerializeField] private GameObject m_mandragoraObject;
		/// <summary>メッセージオブジェクト</summary>
		[SerializeField] private GameObject m_messageObject;
		/// <summary>メッセージラベル</summary>
		private UILabel m_messageLabel;
		/// <summary>マンドラゴラID</summary>
		private int m_mandragoraID;

		/// <summary>ステート</summary>
		private FSMState m_fsmState = new FSMState();
		/// <summary>タイマー</summary>
		private Timer m_timer = new Timer();
		/// <summary>スクリプト終了フラグ</summary>
		private bool m_finishedScript;
		/// <summary>終了予約</summary>
		private bool m_reserveEnd;

		/// <summary>
		/// 食べる演出が始まった時
		/// </summary>
		public event Action OnStartEat = () => { };

		/// <summary>
		/// 演出が終了した時
		/// </summary>
		public event Action OnFinishCutIn = () => { };

		#region プロパティ

		/// <summary>
		/// Not cached: every access calls FindComponent on m_mandragoraObject again.
		/// </summary>
		private UISprite MandragoraSprite
		{
			get { return GameSystem.GameUtility.FindComponent<UISprite>(m_mandragoraObject); }
		}

		private UISprite HamsterSprite
		{
			get { return GameSystem.GameUtility.FindComponent<UISprite>(m_hamsterObject); }
		}

		private UISpriteAnimation MandragoraAnimation
		{
			get
			{
				// Reading this property adds a UISpriteAnimation to the sprite's object if it has
				// none, so even a read can change the object. It is null only when no sprite is
				// found.
				return MandragoraSprite != null ?
					GameSystem.GameUtility.AddComponentIfNotFound<UISpriteAnimation>(MandragoraSprite.gameObject) :
					null;
			}
		}

		private UISpriteAnimation HamsterAnimation
		{
			get
			{
				return HamsterSprite != null ?
					GameSystem.GameUtility.AddComponentIfNotFound<UISpriteAnimation>(HamsterSprite.gameObject) :
					null;
			}
		}
		
		private NGUICustom.UISpriteAnimationDetail HamsterAnimationDetail
		{
			// Unlike the animation properties, this never adds the component. Awake asserts that
			// it exists, because PickUp, Eating and the frame callbacks all go through it.
			get { return HamsterSprite != null ? HamsterSprite.gameObject.GetComponent<NGUICustom.UISpriteAnimationDetail>() : null;}
		}
		#endregion

		#region Unityイベント

		private void Awake()
		{
			VallaraDebug.NullAssert(m_messageObject, "Not found m_messageObject!");
			// The label is looked up once and kept, because OnNextAnimationFrame writes message
			// text into it on every final eating frame.
			m_messageLabel = m_messageObject.GetComponentInChildren<UILabel>();
			VallaraDebug.NullAssert(m_messageLabel, "Not found UILabel!");
			// The message stays hidden until the last frame of an eating cycle shows it.
			m_messageObject.SetActive(false);

			VallaraDebug.NullAssert(m_hamsterObject, "Not found m_spriteObject!");
			VallaraDebug.NullAssert(HamsterAnimationDetail, "Not found UISpriteAnimationDetail!");
			VallaraDebug.NullAssert(m_mandragoraObject, "Not set m_mandragoraObject!");

			// Frame changes drive the mandragora poses and sounds while eating. Animation end sets
			// the same finish flag that tweens set, and that is how PickUp advances.
			HamsterAnimationDetail.OnNextFrame += OnNextAnimationFrame;
			HamsterAnimationDetail.OnFinishAnimation += OnFinishScript;
			// Stopped so the hamster does not animate before PickUp_Begin hands it an animation
			// list.
			HamsterAnimationDetail.Stop();

			m_hamsterObject.transform.localPosition = m_hamsterScript.StartPosition;
			// The mandragora starts at the ComesUp start position, the same spot ComeBack_Begin
			// returns it to.
			m_mandragoraObject.transform.localPosition = m_mandragoraScript.ComesUp.StartPosition;

			// States must be registered before Start changes to the first one.
			RegistryState();
		}

		private void Start()
		{
			// This is done in Start rather than Awake because CreateCutIn sets m_mandragoraID only
			// after the base factory returns the component.
			var mandragoraInfo = Singleton<Mandragora.MandragoraTable>.Instance.GetInfo(m_mandragoraID);
			mandragoraInfo.ChangeAtlas(MandragoraSprite);
			// The sprite names for this mandragora are written into the shared move settings.
			// SetMoveSprite then uses the idle name while rising and the move name while walking.
			m_mandragoraScript.ComesUp.Sprite = mandragoraInfo.IdleSprite;
			m_mandragoraScript.Walk.Sprite = mandragoraInfo.MoveSprite;

			m_fsmState.ChangeState(State_MandragoraComesUp);
		}

		private void Update()
		{
			m_fsmState.Update();
		}
		#endregion

		#region publicメソッド

		/// <summary>
		/// 演出作成
		/// </summary>
		/// <param name="i_parent"></param>
		/// <param name="i_mandragoraID"></param>
		/// <returns></returns>
		public static EatCutIn CreateCutIn(GameObject i_parent, int i_mandragoraID)
		{
			// The cast succeeds only if the prefab at RESOURCE_PATH carries an EatCutIn. The ID
			// must exist in the mandragora table, because Start and SetEatingMandragora look it
			// up.
			var cutIn = CreateCutIn(i_parent, RESOURCE_PATH) as EatCutIn;
			VallaraDebug.NullAssert(cutIn, "Not found EatCutIn!");
			cutIn.m_mandragoraID = i_mandragoraID;
			return cutIn;
		}

		/// <summary>
		/// 演出の終了予約
		/// </summary>
		public void EndEatCutIn()
		{
			// Only sets a flag that State_Eating checks on each update. A call made before eating
			// begins is kept, so Eating ends on its first update. After the cut-in has left
			// Eating, the flag has no further effect.
			m_reserveEnd = true;
		}
		#endregion

		/// <summary>
		/// ステートを登録
		/// </summary>
		private void RegistryState()
		{
			// Reset clears earlier registrations. Each state is then registered with its update,
			// begin and end handlers.
			m_fsmState.Reset();
			m_fsmState.Registry(State_MandragoraComesUp, State_MandragoraComesUp_Begin, State_MandragoraComesUp_End);
			m_fsmState.Registry(State_MandragoraWalk, State_MandragoraWalk_Begin, State_MandragoraWalk_End);
			m_fsmState.Registry(State_PickUp, State_PickUp_Begin, State_PickUp_End);
			m_fsmState.Registry(State_Eating, State_Eating_Begin, State_Eating_End);
			m_fsmState.Registry(State_ComeBack, State_ComeBack_Begin, State_ComeBack_End);
		}

		/// <summary>
		/// リストからランダムでメッセージを取得
		/// </summary>
		/// <returns></returns>
		private MessageInfo GetRandomMessage()
		{
			// A null or empty list yields null, which OnNextAnimationFrame treats as showing no
			// message.
			if (m_messageList == null || m_messageList.Count == 0) { return null; }
			// Random.Range with int arguments excludes the upper bound, so with 3 messages idx is
			// 0, 1 or 2.
			var idx = Random.Range(0, m_messageList.Count);
			return m_messageList[idx];
		}

		/// <summary>
		/// 移動するスプライトの設定
		/// </summary>
		/// <param name="i_script">移動スクリプト</param>
		/// <param name="i_obj">オブジェクト</param>
		/// <param name="i_sprite">スプライト</param>
		/// <param name="i_anime">アニメ</param>
		private void SetMoveSprite(MoveScript i_script, GameObject i_obj, UISprite i_sprite, UISpriteAnimation i_anime, bool i_finish)
		{
			VallaraDebug.NullAssert(i_script, "Not set i_script!");
			VallaraDebug.NullAssert(i_obj, "Not set i_obj!");
			// The object jumps to the start position first, so each move begins from its
			// configured point wherever the previous step left it.
			i_obj.transform.localPosition = i_script.StartPosition;
			var tween = TweenPosition.Begin(i_obj, i_script.Duration, i_script.EndPosition);
			tween.delay = i_script.Delay;
			if (i_finish)
			{
				// TweenPosition.Begin reuses a TweenPosition already on the object, so old finish
				// callbacks are cleared and only OnFinishScript fires for this move.
				tween.onFinished.Clear();
				tween.onFinished.Add(new EventDelegate(OnFinishScript));
			}

			// With Animation set, Sprite is a name prefix for UISpriteAnimation and AnimeFrame is
			// its frame rate. Otherwise Sprite is one fixed sprite name.
			if (i_script.Animation)
			{
				if (i_anime != null)
				{
					i_anime.namePrefix = i_script.Sprite;
					i_anime.framesPerSecond = i_script.AnimeFrame;
					i_anime.loop = i_script.AnimeLoop;
					// Restarts from the first frame so the new prefix plays from its beginning.
					i_anime.ResetToBeginning(0);
				}
			}
			else
			{
				if (i_sprite != null)
				{
					i_sprite.spriteName = i_script.Sprite;
					i_sprite.MakePixelPerfect();
				}

				// A frame rate of 0 stops any animation left running from an earlier step, so it
				// cannot replace the fixed sprite.
				if (i_anime != null) { i_anime.framesPerSecond = 0; }
			}
			
		}

		/// <summary>
		/// マンドラゴラを食べてる時の表示
		/// </summary>
		/// <param name="i_frameIdx"></param>
		private void SetEatingMandragora(int i_frameIdx)
		{
			// Frame indexes with no matching pose are ignored, and the mandragora keeps its last
			// pose. For example, with 3 poses and 5 frames, frames 3 and 4 change nothing.
			if (i_frameIdx < m_mandragoraScript.EatPose.Count)
			{
				var mandragoraInfo = Singleton<Mandragora.MandragoraTable>.Instance.GetInfo(m_mandragoraID);
				var pose = m_mandragoraScript.EatPose[i_frameIdx].Position;
				// The pose's Sprite is a suffix appended to this mandragora's EatSprite, so one
				// pose list works with whichever mandragora ID is set.
				var sprite = mandragoraInfo.EatSprite + m_mandragoraScript.EatPose[i_frameIdx].Sprite;

				m_mandragoraObject.transform.localPosition = pose;
				MandragoraSprite.spriteName = sprite;
				// Resizes the widget to the new sprite, since poses may differ in size.
				MandragoraSprite.MakePixelPerfect();
			}
		}

		/// <summary>
		/// アニメーションの次のフレーム時の処理
		/// </summary>
		private void OnNextAnimationFrame()
		{
			// The same animation component fires during PickUp as well. Frame events outside
			// Eating are ignored.
			if (!m_fsmState.IsCurrent(State_Eating)){ return; }

			var idx = HamsterAnimationDetail.AnimeIndex;
			SetEatingMandragora(idx);
			// Example with AnimeSize 4: index 3 plays EatEndSE and may show a message. Indexes 0
			// to 2 hide the message, and index 0 also plays EatBeginSE, so a looping animation
			// sounds at the start of each cycle.
			if (idx == HamsterAnimationDetail.AnimeSize - 1)
			{
				SoundManger.Instance.PlayOnceSE(m_hamsterScript.EatEndSE);
				var message = GetRandomMessage();
				if (message != null)
				{
					m_messageLabel.text = message.Text;
					SoundManger.Instance.PlayOnceSE(message.SE);
					m_messageObject.SetActive(true);
				}
			}
			else
			{
				m_messageObject.SetActive(false);
				if (idx == 0)
				{
					SoundManger.Instance.PlayOnceSE(m_hamsterScript.EatBeginSE);
				}
			}
		}

		/// <summary>
		/// 一つの動作が終わった時
		/// </summary>
		private void OnFinishScript()
		{
			// The shared completion signal: tween onFinished and the hamster's OnFinishAnimation
			// both land here. ComesUp, Walk, PickUp and ComeBack each clear the flag in their
			// Begin before polling it.
			m_finishedScript = true;
		}

		#region ステート

		private void State_MandragoraComesUp_Begin()
		{
			// Passing true hooks the tween's finish to OnFinishScript. The flag is cleared
			// afterwards for State_MandragoraComesUp to poll.
			SetMoveSprite(m_mandragoraScript.ComesUp, m_mandragoraObject, MandragoraSprite, MandragoraAnimation, true);
			m_finishedScript = false;
		}

		private void State_MandragoraComesUp()
		{
			// もし終了していたら
			if (m_finishedScript) { m_fsmState.ChangeState(State_MandragoraWalk); }
		}

		private void State_MandragoraComesUp_End()
		{
		
		}

		private void State_MandragoraWalk_Begin()
		{
			// Same pattern as rising, now with the walk settings and the mandragora's move sprite.
			SetMoveSprite(m_mandragoraScript.Walk, m_mandragoraObject, MandragoraSprite, MandragoraAnimation, true);
			m_finishedScript = false;
		}

		private void State_MandragoraWalk()
		{
			// もし終了していたら
			if (m_finishedScript) { m_fsmState.ChangeState(State_PickUp); }
		}

		private void State_MandragoraWalk_End()
		{
			// Freezes the walk animation so it stops advancing frames and cannot overwrite the
			// sprite names that SetEatingMandragora assigns.
			MandragoraAnimation.framesPerSecond = 0;
		}

		private void State_PickUp_Begin()
		{
			var script = m_hamsterScript.PickUp;
			// PickUp advances when this animation list finishes, through the OnFinishAnimation
			// hook set in Awake.
			HamsterAnimationDetail.SetList(script.AnimeList, script.Loop);
			m_finishedScript = false;

			// 演出開始時の処理
			OnStartEat();
		}

		private void State_PickUp()
		{
			// もし終了していたら
			if (m_finishedScript) { m_fsmState.ChangeState(State_Eating); }
		}

		private void State_PickUp_End()
		{
		}

		/// <summary>
		/// Pose 0 is applied straight away, so the mandragora is in its first eating pose before
		/// any frame event arrives.
		/// </summary>
		private void State_Eating_Begin()
		{
			var script = m_hamsterScript.Eat;
			HamsterAnimationDetail.SetList(script.AnimeList, script.Loop);
			SetEatingMandragora(0);
			m_timer.Set(m_eatTime);

			SoundManger.Instance.PlayOnceSE(m_hamsterScript.EatBeginSE);
		}

		/// <summary>
		/// Eating has no finish of its own. It lasts until EndEatCutIn sets m_reserveEnd.
		/// </summary>
		private void State_Eating()
		{
			// 終了予約されていたら
			if (m_reserveEnd){ m_fsmState.ChangeState(State_ComeBack); }
		}

		private void State_Eating_End()
		{
			// Hides any message still showing and stops the eating animation before ComeBack sets
			// the hamster's sprite for leaving.
			m_messageObject.SetActive(false);
			HamsterAnimationDetail.Stop();
		}

		private void State_ComeBack_Begin()
		{
			// The mandragora is put back at its rising start position as the hamster leaves.
			m_mandragoraObject.transform.localPosition = m_mandragoraScript.ComesUp.StartPosition;
			SetMoveSprite(m_hamsterScript.ComesBack, m_hamsterObject, HamsterSprite, HamsterAnimation, true);
			m_finishedScript = false;
		}

		private void State_ComeBack()
		{
			// もし終了していたら
			if (m_finishedScript)
			{
				// Subscribers are told before the object is destroyed. Unity applies Destroy at
				// the end of the frame.
				OnFinishCutIn();
				Destroy(gameObject);
			}
		}

		private void State_ComeBack_End()
		{
		
		}
		#endregion


		#region クラス

		/// <summary>
		/// マンドラゴラのスクリプト
		/// </summary>
		[Serializable]
		private class MandragoraScript
		{
			/// <summary>生えて来るスクリプト</summary>
			[SerializeField] private MoveScript m_comesUp = new MoveScript();
			/// <summary>歩いてくるスクリプト</summary>
			[SerializeField] private MoveScript m_walk = new MoveScript();
			/// <summary>食事のポーズ</summary>
			[SerializeField] private List<PoseScript> m_eatPose = new List<PoseScript>();

			/// <summary>
			/// Its StartPosition is also where Awake first places the mandragora and where
			/// ComeBack_Begin returns it.
			/// </summary>
			public MoveScript ComesUp
			{
				get { return m_comesUp; }
			}

			public MoveScript Walk { get { return m_walk; } }
			/// <summary>
			/// Indexed by hamster eating-animation frame in SetEatingMandragora.
			/// </summary>
			public List<PoseScript> EatPose
			{
				get { return m_eatPose; }
			}
		}

		/// <summary>
		/// ハムスターのスクリプト
		/// </summary>
		[Serializable]
		private class HamsterScript
		{
			/// <summary>開始位置</summary>
			[SerializeField] private Vector3 m_startPosition = Vector3.zero;
			/// <summary>去っていくスクリプト</summary>
			[SerializeField] private MoveScript m_comesBack = new MoveScript();
			/// <summary>拾っている動作</summary>
			[SerializeField] private AnimationDetailScript m_pickUp = new AnimationDetailScript();
			/// <summary>食べる時の動作</summary>
			[SerializeField] private AnimationDetailScript m_eat = new AnimationDetailScript();
			/// <summary>食べる瞬間の音</summary>
			[SerializeField] private ESEType m_eatBeginSE = ESEType.HamsterEat;
			/// <summary>食べ終わった時の音</summary>
			[SerializeField] private ESEType m_eatEndSE = ESEType.HamsterEat_GoodTaste;

			/// <summary>
			/// Applied to the hamster once in Awake. Later moves use ComesBack's own start.
			/// </summary>
			public Vector3 StartPosition
			{
				get { return m_startPosition; }
			}

			public MoveScript ComesBack
			{
				get { return m_comesBack; }
			}

			/// <summary>
			/// Its finish ends PickUp. Eat, in contrast, loops until an end is requested.
			/// </summary>
			public AnimationDetailScript PickUp
			{
				get { return m_pickUp; }
			}

			public AnimationDetailScript Eat
			{
				get { return m_eat; }
			}

			/// <summary>
			/// Played on entering Eating and again at frame 0 of each cycle. EatEndSE plays on the
			/// last frame.
			/// </summary>
			public ESEType EatBeginSE
			{
				get { return m_eatBeginSE; }
			}

			public ESEType EatEndSE
			{
				get { return m_eatEndSE; }
			}
		}

		/// <summary>
		/// 移動処理のスクリプト
		/// </summary>
		[Serializable]
		private class MoveScript
		{
			/// <summary>遅延開始</summary>
			[SerializeField] private float m_delay = 0;
			/// <summary>アニメーションを使うかどうか</summary>
			[SerializeField] private bool m_animation = false;
			/// <summary>開始位置</summary>
			[SerializeField] private Vector3 m_startPosition = Vector3.zero;
			/// <summary>終了位置</summary>
			[SerializeField] private Vector3 m_endPosition = Vector3.zero;
			/// <summary>かける時間の長さ</summary>
			[SerializeField] private float m_duration = 1;

			/// <summary>スプライト(アニメーションならprefix)</summary>
			[SerializeField] private string m_sprite = string.Empty;
			/// <summary>アニメーションのフレーム数</summary>
			[SerializeField] private int m_animeFrame = 30;
			/// <summary>アニメーションのループ</summary>
			[SerializeField] private bool m_animeLoop = true;

			public Vector3 StartPosition
			{
				get { return m_startPosition; }
				set { m_startPosition = value; }
			}

			public Vector3 EndPosition
			{
				get { return m_endPosition; }
				set { m_endPosition = value; }
			}

			public float Duration
			{
				get { return m_duration; }
				set { m_duration = value; }
			}

			public float Delay
			{
				get { return m_delay; }
				set { m_delay = value; }
			}

			/// <summary>
			/// For ComesUp and Walk, Start overwrites this from the mandragora table. For the
			/// hamster's ComesBack, the configured value stays.
			/// </summary>
			public string Sprite
			{
				get { return m_sprite; }
				set { m_sprite = value; }
			}

			public bool Animation
			{
				get { return m_animation; }
				set { m_animation = value; }
			}

			/// <summary>
			/// Used as frames per second for UISpriteAnimation, not as a frame count.
			/// </summary>
			public int AnimeFrame
			{
				get { return m_animeFrame; }
				set { m_animeFrame = value; }
			}

			public bool AnimeLoop
			{
				get { return m_animeLoop; }
				set { m_animeLoop = value; }
			}
		}

		/// <summary>
		/// アニメーションとGameObjectの移動を合わせたやつ
		/// </summary>
		[Serializable]
		private class PoseScript
		{
			/// <summary>位置</summary>
			[SerializeField] private Vector3 m_position = Vector3.zero;
			/// <summary>イメージ名</summary>
			[SerializeField] private string m_sprite = string.Empty;

			public Vector3 Position
			{
				get { return m_position; }
			}

			/// <summary>
			/// A suffix joined to the mandragora's EatSprite name, not a full sprite name.
			/// </summary>
			public string Sprite
			{
				get { return m_sprite; }
			}
		}

		/// <summary>
		/// アニメーションの情報
		/// </summary>
		[Serializable]
		private class AnimationDetailScript
		{
			// アニメーションリスト
			[SerializeField] private List<NGUICustom.SpriteAnimationInformation> m_animeList = new List<NGUICustom.SpriteAnimationInformation>();
			// ループフラグ
			[SerializeField] private bool m_loop = true; 

			public List<NGUICustom.SpriteAnimationInformation> AnimeList { get { return m_animeList; } }
			public bool Loop { get { return m_loop; } }
		}

		/// <summary>
		/// メッセージの情報
		/// </summary>
		[Serializable]
		private class MessageInfo
		{
			[SerializeField] private string m_text = string.Empty;
			[SerializeField] private ESEType m_se = ESEType.HamsterEat_Serif_Hurusato;

			public string Text { get { return m_text; } }
			/// <summary>
			/// Played together with the text when this message is picked.
			/// </summary>
			public ESEType SE { get { return m_se; } }
		}
		#endregion

	}
}
