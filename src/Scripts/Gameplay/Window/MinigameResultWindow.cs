/*
 * Shows a minigame result as a message window. CreateResult builds it with a score and either a
 * goal or no goal. Awake hides the animated parts and registers a five-state machine, and Start
 * applies the score to storage, adds the earned hamsters to the field, and enters the first state.
 * The states run as score count-up, result mark, hamster count, optional high-score mark, then
 * idle, and UpdateWindowState advances them each frame. Touch or skip shortens every timer; once
 * the window is idle a touch hides it, and the close handler runs the caller's callback and
 * destroys the object.
 */
using UnityEngine;
using System;
using Vallara;
using UI;
using GameSystem;
using GameSystem.Minigame;
using SaveSystem;
using Social;
using Sound;

namespace Gameplay.Window
{
	/// <summary>
	/// ミニゲームの結果ウィンドウ
	/// </summary>
	public class MinigameResultWindow : MessageWindow
	{
		/// <summary>連続加算をスキップした時の時間</summary>
		private const float RESET_TIME = 0.001f;
		/// <summary>
		/// Cap on the hamster gain computed as score times rate when there is no goal.
		/// </summary>
		private const ulong MAX_INCREASECOUNT = 1000000000;

		[SerializeField]
		[HeaderAttribute("Result")]
		private UILabel m_scoreLabel = null;

		[SerializeField]
		private UILabel m_hiScoreLabel = null;

		[SerializeField]
		private TweenScale m_hiScoreMarkObj = null;

		[SerializeField]
		private TweenScale m_returnButton = null;

		[SerializeField]
		[HeaderAttribute("Goal")]
		private GameObject m_existGoalObjs = null;

		[SerializeField]
		private GameObject m_notExistGoalObjs = null;

		[SerializeField]
		private UILabel m_goalLabel = null;

		[SerializeField]
		private UILabel m_socreCopyLabel = null;

		[SerializeField]
		private UILabel m_betLabel = null;

		[SerializeField]
		private UILabel m_increaseLabel = null;

		[SerializeField]
		private TweenScale m_resultMarkObj = null;

		[SerializeField]
		private UISprite m_resultMarkSprite = null;

		[SerializeField]
		[HeaderAttribute("Social")]
		private TweenScale m_twitterButton = null;

		[SerializeField]
		private TweenScale m_fbButton = null;

		[SerializeField]
		private TweenScale m_everyplayButton = null;

		[SerializeField]
		string m_achieveSpriteName = "Mark_Achieve";

		[SerializeField]
		string m_failureSpriteName = "Mark_Failure";
		
		[SerializeField]
		private float m_countTime = 2.0f;

		[SerializeField]
		private float m_downCountTime = 2.0f;

		/// <summary>
		/// Shared by the score count-up and the hamster count; each of their Begin handlers
		/// restarts it with its own duration.
		/// </summary>
		private Timer m_countTimer = new Timer();

		private FSMState m_fsmState = new FSMState();

		private int m_score;

		private int m_increaseCount;

		/// <summary>
		/// True while a result or high-score mark tween plays: the mark Begin states set it,
		/// OnFinishMark clears it, and the mark states wait while it is true.
		/// </summary>
		private bool m_markAction;

		/// <summary>
		/// Lets SkipAction shorten the timings only once per window.
		/// </summary>
		private bool m_skipMode;

		/// <summary>
		/// The first press of the video button uploads, and later presses show the uploaded video.
		/// </summary>
		private bool m_isUploadedMovie;

		/// <summary>
		/// Starts as an empty lambda so Invoke works when no caller callback was added.
		/// </summary>
		private event Action m_onCloseWindow = () => { };

		private event Action m_onFinishResult = () => { };
		
		public int Score
		{
			get { return m_score; }
			private set { m_score = value; }
		}

		/// <summary>
		/// The goal exists only as m_goalLabel's text: reading parses it back to int, and setting
		/// it also turns ExistGoal on.
		/// </summary>
		public int GoalScore
		{
			get
			{
				VallaraDebug.NullAssert(m_goalLabel, "Not set m_goalLabel!");
				return int.Parse(m_goalLabel.text);
			}
			private set
			{
				VallaraDebug.NullAssert(m_goalLabel, "Not set m_goalLabel!");
				m_goalLabel.text = value.ToString();
				ExistGoal = true;
			}
		}

		/// <summary>
		/// Goal presence is stored as which of the two goal object groups is active; the getter
		/// uses activeInHierarchy, so the result also depends on the parents being active.
		/// </summary>
		private bool ExistGoal
		{
			get
			{
				VallaraDebug.NullAssert(m_existGoalObjs, "Not set m_existGoalObjs!");
				return m_existGoalObjs.activeInHierarchy;
			}
			set
			{
				VallaraDebug.NullAssert(m_existGoalObjs, "Not set m_existGoalObjs!");
				VallaraDebug.NullAssert(m_notExistGoalObjs, "Not set m_notExistGoalObjs!");
				m_existGoalObjs.SetActive(value);
				m_notExistGoalObjs.SetActive(!value);
			}
		}

		/// <summary>
		/// Reads back the label text; the setter also copies the value into the spare score label
		/// when there is no goal.
		/// </summary>
		private int DisplayScore
		{
			get
			{
				VallaraDebug.NullAssert(m_scoreLabel, "Not set m_scoreLabel!");
				return int.Parse(m_scoreLabel.text);
			}
			set
			{
				VallaraDebug.NullAssert(m_scoreLabel, "Not set m_scoreLabel!");
				m_scoreLabel.text = value.ToString();
				// 臨時でスコアを表示
				if( !ExistGoal )
				{
					m_socreCopyLabel.text = value.ToString();
				}
			}
		}

		private int DisplayIncreaseCount
		{
			get
			{
				VallaraDebug.NullAssert(m_increaseLabel, "Not set m_increaseLabel!");
				return int.Parse(m_increaseLabel.text);
			}
			set
			{
				VallaraDebug.NullAssert(m_increaseLabel, "Not set m_increaseLabel!");
				m_increaseLabel.text = value.ToString();
			}
		}

		private int HiScore
		{
			get
			{
				VallaraDebug.NullAssert(m_hiScoreLabel, "Not set m_hiScoreLabel!");
				return int.Parse(m_hiScoreLabel.text);
			}
			set
			{
				VallaraDebug.NullAssert(m_hiScoreLabel, "Not set m_hiScoreLabel!");
				m_hiScoreLabel.text = value.ToString();
			}
		}

		/// <summary>
		/// Hamsters per score point from MinigameStorage; the bet label shows it, and
		/// GetIncreaseCount uses it when there is no goal.
		/// </summary>
		private ulong IncreaseRate
		{
			get { return Singleton<MinigameStorage>.Instance.GetCurrentIncreaseRate(); }
		}

		/// <summary>
		/// 生成直後の初期化処理
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			// The label is filled here, before Start calls ApplyCurrentScore, and the later states
			// compare Score against this label value.
			HiScore = Singleton<MinigameStorage>.Instance.CurrentHiScore;
			m_countTimer.Set( m_countTime );
			
			VallaraDebug.NullAssert(m_scoreLabel, "Not set m_scoreLabel!");
			m_scoreLabel.gameObject.SetActive(false);

			VallaraDebug.NullAssert(m_betLabel, "Not set m_betLabel!");
			m_betLabel.text = IncreaseRate.ToString();

			VallaraDebug.NullAssert(m_socreCopyLabel, "Not set m_socreCopyLabel!");
			m_socreCopyLabel.text = "0";

			VallaraDebug.NullAssert(m_resultMarkObj, "Not set m_resultMarkObj!");
			m_resultMarkObj.gameObject.SetActive(false);

			VallaraDebug.NullAssert(m_hiScoreMarkObj, "Not set m_hiScoreMarkObj!");
			m_hiScoreMarkObj.gameObject.SetActive(false);

			VallaraDebug.NullAssert(m_returnButton, "Not set m_returnButton!");
			m_returnButton.gameObject.SetActive(false);

			VallaraDebug.NullAssert(m_twitterButton, "Not set m_twitterButton!");
			m_twitterButton.gameObject.SetActive(false);
			VallaraDebug.NullAssert(m_fbButton, "Not set m_fbButton!");
			m_fbButton.gameObject.SetActive(false);
			VallaraDebug.NullAssert(m_everyplayButton, "Not set m_everyplayButton!");
			m_everyplayButton.gameObject.SetActive(false);

			// The states are registered in Awake so that Start can switch to State_CountScore.
			RegistryState();
		}

		/// <summary>
		/// 生成直後の初期化処理
		/// </summary>
		protected override void Start()
		{
			base.Start();

			// CreateResult assigns the score and goal after CreateWindow returns, so they are read
			// here instead of in Awake. With a goal the count display starts full and later counts
			// down; without a goal it starts at 0 and counts up.
			m_increaseCount = GetIncreaseCount();
			DisplayIncreaseCount = ExistGoal ? m_increaseCount : 0;

			// ミニゲームの獲得スコアを適用
			Singleton<MinigameStorage>.Instance.ApplyCurrentScore(Score);

			// 獲得できたなら加算
			if( ExistGoal == false || (GoalScore <= Score))
			{
				if (FieldManager.Instance != null)
				{
					if (ExistGoal)
					{
						FieldManager.Instance.AddHamster(Singleton<MinigameStorage>.Instance.CurrentBetHamsterCount);
					}
					FieldManager.Instance.AddHamster((ulong)m_increaseCount);
				}
			}

			m_fsmState.ChangeState(State_CountScore);
		}

		/// <summary>
		/// リザルトウィンドウを生成
		/// </summary>
		public static void CreateResult(GameObject i_parent, int i_score, int i_goal, Action i_closeCallback, Action i_finishCallback = null)
		{
			// Assigning GoalScore also shows the goal objects. The close callback runs from
			// OnClose, and the optional finish callback runs when the idle state begins.
			var window = MessageWindow.CreateWindow<MinigameResultWindow>(EMessageWindowType.MinigameResult, i_parent);
			window.Score = i_score;
			window.GoalScore = i_goal;
			window.m_onCloseWindow += i_closeCallback;
			if (i_finishCallback != null)
			{
				window.m_onFinishResult += i_finishCallback;
			}
			window.OnClosedCallback += window.OnClose;
		}

		/// <summary>
		/// リザルトウィンドウを生成
		/// </summary>
		public static void CreateResult( GameObject i_parent, int i_score, Action i_closeCallback, Action i_finishCallback = null )
		{
			var window = MessageWindow.CreateWindow<MinigameResultWindow>(EMessageWindowType.MinigameResult, i_parent);
			window.Score = i_score;
			// Without a goal the goal objects are switched off here, so ExistGoal reads false from
			// then on.
			window.ExistGoal = false;
			window.m_onCloseWindow += i_closeCallback;
			if( i_finishCallback != null )
			{
				window.m_onFinishResult += i_finishCallback;
			}
			window.OnClosedCallback += window.OnClose;
		}

		/// <summary>
		/// ウィンドウ状態毎の更新処理
		/// </summary>
		protected override void UpdateWindowState()
		{
			m_fsmState.Update();
		}

		/// <summary>
		/// Flurry：バイラルイベントを送信
		/// </summary>
		private void SendViralityFlurry(Social.EViralityType i_type)
		{
			// バイラルイベント送信
			Singleton<FlurryManager>.Instance.SendLogEvent(EFlurryID.Virality, i_type);

			// 拡散回数と拡散したタイミングを登録
			Singleton<SaveVariable>.Instance.ViralityActionCount++;
			Singleton<SaveVariable>.Instance.LastViralityDate = System.DateTime.Now;
		}

		/// <summary>
		/// クリア成功したか
		/// </summary>
		private bool IsClear()
		{
			// 目標値が存在したなら目標に達したか
			if (ExistGoal)
			{
				// For example, goal 100 and score 100 counts as a clear; without a goal any
				// positive score clears.
				return Score >= GoalScore;
			}
			return Score > 0;
		}

		/// <summary>
		/// スキップ行動
		/// </summary>
		private void SkipAction()
		{
			// すでにスキップしていたら何もしない
			if (m_skipMode)
			{
				return;
			}
			m_skipMode = true;

			// 演出を全部スキップ
			m_countTime = RESET_TIME;
			m_downCountTime = RESET_TIME;
			m_resultMarkObj.duration = RESET_TIME;
			m_hiScoreMarkObj.duration = RESET_TIME;
			m_countTimer.Set(RESET_TIME);
		}

		/// <summary>
		/// 増加したハムスター数を取得
		/// </summary>
		private int GetIncreaseCount()
		{
			if (ExistGoal)
			{
				return Singleton<MinigameStorage>.Instance.GetCurrentIncreaseCount();
			}
			else
			{
				// Example: score 50 at rate 20 gives 1000; a larger product is capped at
				// MAX_INCREASECOUNT before the int cast.
				ulong count = (ulong)Score * IncreaseRate;
				return (int)Mathf.Min((float)count, MAX_INCREASECOUNT);
			}
		}

		/// <summary>
		/// ソーシャルボタン表示
		/// </summary>
		private void ShowSocialButton()
		{
			m_twitterButton.gameObject.SetActive(true );
			m_twitterButton.PlayForward();

			m_fbButton.gameObject.SetActive(true );
			m_fbButton.PlayForward();

			// 撮影を有効にしていたならボタン表示
			if (Singleton<MinigameStorage>.Instance.RecordFlag)
			{
				m_everyplayButton.gameObject.SetActive(true);
				m_everyplayButton.PlayForward();
			}
		}

		/// <summary>
		/// 画面をタッチした
		/// </summary>
		public override void OnTouch()
		{
			// During the animation a touch only skips it; after the window reaches idle a touch
			// closes it.
			if (m_fsmState.IsCurrent(State_Idle))
			{
				// 演出が終了しているならクローズ
				OnCloseButton();
			}
			else
			{
				// 演出をスキップ
				SkipAction();
			}
		}

		/// <summary>
		/// 閉じるボタンイベント
		/// </summary>
		public void OnCloseButton()
		{
			Hide();
		}

		/// <summary>
		/// 演出をスキップするイベント
		/// </summary>
		public void OnSkip()
		{
			if (m_fsmState.IsCurrent(State_Idle) == false)
			{
				SkipAction();
			}
		}

		/// <summary>
		/// 消えた時のイベント
		/// </summary>
		/// <param name="i_window">開放したウィンドウ</param>
		private void OnClose(MessageWindow i_window)
		{
			// The caller's close callback runs before the window object is destroyed.
			m_onCloseWindow.Invoke();
			Destroy(gameObject);
		}

		/// <summary>
		/// Twitterボタンイベント
		/// </summary>
		public void OnTwitter()
		{
			// Flurry：バイラルイベントを送信
			SendViralityFlurry(Social.EViralityType.Twitter);

			// The post text is built from the quoted minigame name, the storage's score message
			// and a fixed tag with the homepage link.
			string tweetText = "「" + Singleton<MinigameStorage>.Instance.CurrentMinigameName + "」を";
			tweetText += Singleton<MinigameStorage>.Instance.GetSocialMessage(Score, IsClear());
			tweetText += "#ハムゴラ " + GameFixedValue.HomepageURL;
			// Twitter投稿
			Singleton<TwitterManager>.Instance.Tweet(tweetText);
		}

		/// <summary>
		/// Facebookボタンイベント
		/// </summary>
		public void OnFaceBook()
		{
			// Flurry：バイラルイベントを送信
			SendViralityFlurry(Social.EViralityType.Facebook);

			string linkURL = GameFixedValue.HomepageURL;
			string messageTitle = "「" + Singleton<MinigameStorage>.Instance.CurrentMinigameName + "」を";
			messageTitle += IsClear() ? "クリア" : "失敗";
			string imageURL = " ";
			string caption = string.Empty;
			caption += Singleton<MinigameStorage>.Instance.GetSocialMessage(Score, IsClear());
			caption += Singleton<MinigameStorage>.Instance.CurrentMinigameName + " ミニゲーム ";
			string additionalMessage = string.Empty;
			Singleton<FacebookManager>.Instance.Feed(linkURL, messageTitle,imageURL, caption, additionalMessage);
		}

		/// <summary>
		/// EveryPlayボタンイベント
		/// </summary>
		public void OnEveryplay()
		{
			// 未アップロードならアップロード、済みなら表示を行う
			if (m_isUploadedMovie == false)
			{
				// The flag is set before the upload call, so any later press goes to
				// ShowRecordMovie instead of uploading again.
				m_isUploadedMovie = true;

				// 記録された動画をアップロードする
				string message = string.Empty;
				message += "「" + Singleton<MinigameStorage>.Instance.CurrentMinigameName + "」を";
				message += Singleton<MinigameStorage>.Instance.GetSocialMessage(Score, IsClear());
				SingletonMonoBehaviour<RecordUI>.Instance.UploadRecord(message, Score);
			}
			else
			{
				// アップロード済みならそれの表示
				SingletonMonoBehaviour<RecordUI>.Instance.ShowRecordMovie();
			}
		}

		/// <summary>
		/// マークの演出が終了した時のイベント
		/// </summary>
		private void OnFinishMark()
		{
			// マーク表示完了
			m_markAction = false;
		}

		/// <summary>
		///状態登録
		/// </summary>
		private void RegistryState()
		{
			// Each state registers its update, begin and end handlers; the order of registration
			// is not the order the states run in, which the ChangeState calls decide.
			m_fsmState.Reset();
			m_fsmState.Registry(State_CountScore, State_CountScore_Begin, State_CountScore_End);
			m_fsmState.Registry(State_ResultMark, State_ResultMark_Begin, State_ResultMark_End);
			m_fsmState.Registry(State_CountHamster, State_CountHamster_Begin, State_CountHamster_End);
			m_fsmState.Registry(State_HiScoreMark, State_HiScoreMark_Begin, State_HiScoreMark_End );
			m_fsmState.Registry(State_Idle, State_Idle_Begin, State_Idle_End);
		}

		/// <summary>
		/// スコアをカウントを開始
		/// </summary>
		private void State_CountScore_Begin()
		{
			m_countTimer.Set(m_countTime);
			m_scoreLabel.gameObject.SetActive(true);
			DisplayScore = 0;
		}

		/// <summary>
		/// スコアをカウント
		/// </summary>
		private void State_CountScore()
		{
			// スコアをカウントを延長
			m_countTimer.Update();
			// スコアをカウント
			float countScore = m_countTimer.TimePercent * Score;
			// Example: Score 200 with half the count time passed shows 100 on the label.
			DisplayScore = (int)countScore;
			// 終了時間なら次の状態へ
			if (m_countTimer.IsOver())
			{
				// Leaving this state runs State_CountScore_End, which plays the score sound.
				m_fsmState.ChangeState(State_ResultMark);
			}
		}

		/// <summary>
		/// スコアをカウントを終了
		/// </summary>
		private void State_CountScore_End()
		{
			// 抽選のSEを再生
			SingletonMonoBehaviour<SoundManger>.Instance.PlayOnceSE(ESEType.Minigame_ResultScore);
		}
		
		/// <summary>
		/// 達成マークを開始
		/// </summary>
		private void State_ResultMark_Begin()
		{
			// 目標値が存在したら達成したかの評価を行う
			if (ExistGoal)
			{
				// スプライト設定
				m_resultMarkSprite.spriteName = IsClear() ? m_achieveSpriteName : m_failureSpriteName;
				// 表示
				m_resultMarkObj.gameObject.SetActive(true);
				m_markAction = true;
				m_resultMarkObj.SetOnFinished(OnFinishMark);
			}
		}

		/// <summary>
		/// 達成マークを表示中
		/// </summary>
		private void State_ResultMark()
		{
			// 目標値が存在しないならカウントへ進む
			if (ExistGoal == false)
			{
				m_fsmState.ChangeState(State_CountHamster);
				return;
			}

			// 表示が終了しているなら次の状態へそうでないなら待機
			if (m_markAction)
			{
				return;
			}
			// 失敗なら獲得演出を飛ばす
			if (IsClear() == false)
			{
				m_fsmState.ChangeState(State_CountHamster);
				return;
			}
			else
			{
				// ハイスコアの判定を行う
				if ((0 <= Score) && (Score > HiScore))
				{
					m_fsmState.ChangeState(State_HiScoreMark);
					return;
				}
			}
			m_fsmState.ChangeState(State_Idle);
		}

		/// <summary>
		/// 達成マークを終了
		/// </summary>
		private void State_ResultMark_End()
		{
			// 成功、失敗時のSEに分ける
			ESEType type = IsClear() ? ESEType.Minigame_ResultClear : ESEType.Minigame_Result_Falure;
			SingletonMonoBehaviour<SoundManger>.Instance.PlayOnceSE(type);
		}

		/// <summary>
		/// ハンスター獲得数カウントを開始
		/// </summary>
		private void State_CountHamster_Begin()
		{
			m_countTimer.Set(m_downCountTime);
		}

		/// <summary>
		/// ハムスター獲得数カウントを表示中
		/// </summary>
		private void State_CountHamster()
		{
			// スコアをカウントを延長
			m_countTimer.Update();

			// スコアをカウント
			float countPercent = m_countTimer.TimePercent;
			// 目標値が存在した場合減算していく
			countPercent = ExistGoal ? 1.0f - countPercent : countPercent;
			float countScore = countPercent * m_increaseCount;
			DisplayIncreaseCount = (int)countScore;
			// 終了時間なら次の状態へ
			if (m_countTimer.IsOver())
			{
				// ハイスコアなら数字が出るのを見せた後、ハイスコアを表示へ
				if ((0 <= Score) && (Score > HiScore))
				{
					m_fsmState.ChangeState(State_HiScoreMark);
				}
				else
				{
					m_fsmState.ChangeState(State_Idle);
				}
			}
		}

		/// <summary>
		/// ハンスター獲得数カウントを終了
		/// </summary>
		private void State_CountHamster_End()
		{
		}

		/// <summary>
		/// ハイスコアマークを開始
		/// </summary>
		private void State_HiScoreMark_Begin()
		{
			// スコアを反映
			HiScore = Score;
			// 表示
			m_hiScoreMarkObj.gameObject.SetActive(true);
			m_markAction = true;
			m_hiScoreMarkObj.SetOnFinished(OnFinishMark);
		}

		/// <summary>
		/// ハイスコアマークを表示中
		/// </summary>
		private void State_HiScoreMark()
		{
			// 表示が終了しているなら次の状態へそうでないなら待機
			if (m_markAction)
			{
				return;
			}
			m_fsmState.ChangeState(State_Idle);
		}

		/// <summary>
		/// ハイスコアマークを終了
		/// </summary>
		private void State_HiScoreMark_End()
		{
			// 抽選のSEを再生
			SingletonMonoBehaviour<SoundManger>.Instance.PlayOnceSE(ESEType.Minigame_ResultScore);
		}

		/// <summary>
		/// 待機状態開始
		/// </summary>
		private void State_Idle_Begin()
		{
			// The caller's finish callback runs once the animation is over, before the buttons are
			// shown.
			m_onFinishResult.Invoke();

			// 成功した時のSEを再生
			if (IsClear() || (false == ExistGoal && Score > 0) )
			{
				SingletonMonoBehaviour<SoundManger>.Instance.PlayOnceSE(ESEType.Minigame_ResultClear);
			}


			// ハイスコア演出が終わり次第ソーシャルボタン表示
			ShowSocialButton();

			// 戻るボタンを出す
			m_returnButton.gameObject.SetActive(true);
			m_returnButton.PlayForward();
		}

		/// <summary>
		/// 待機状態
		/// </summary>
		private void State_Idle()
		{
		}

		/// <summary>
		/// 待機終了
		/// </summary>
		private void State_Idle_End()
		{
		}
	}
}
