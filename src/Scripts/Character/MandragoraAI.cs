/*
 * Runs one planted mandragora from sprouting leaf to harvest through a state machine whose states
 * are registered in Awake and ticked in each Update. Start copies the Init* properties into
 * fields, so the spawner must assign them before Start runs. It then chooses Idle for a plant
 * whose ID is already fixed, or Grow otherwise. In Grow, a timer counts toward the budding time;
 * touching the sprout enters Charge, which raises the seed level until it overflows into Break and
 * the object fades away. Touching a grown plant runs Core, Move and Crop, which records the
 * harvest in save data and destroys the object, while the grow point manager is kept in step at
 * each stage.
 */
using UnityEngine;
using System.Collections.Generic;
using Vallara;

namespace Character
{

  // マンドラゴラの状態を管理する
  public class MandragoraAI : MonoBehaviour
  {
    public enum EDir
    {
      Left,
      Right
    }

    #region Inspector

    // 実行時のアニメーション速度
    [SerializeField]
    private int m_runAnimationSpeed = 15;

    // エフェクト情報
    [SerializeField]
    private EffectInformation m_effectInfo = new EffectInformation();

    /// <summary>
    /// Seconds the leaf sprite takes to fade to zero alpha after the break animation ends, before
    /// the object is destroyed.
    /// </summary>
    [SerializeField]
    private float m_leafAlphaTime = 1.0f;

    /// <summary>
    /// Seconds the harvested mandragora spends walking from its start position to the target set in
    /// State_Move_Begin.
    /// </summary>
    [SerializeField]
    private float m_moveTime = 1.5f;

    // Debug系
    [Header("Debug")]
    [SerializeField]
    private int m_debugMandragoraID;

    #endregion

    #region Instance fields

    /// <summary>
    /// 表示するスプライト
    /// </summary>
    private UISprite m_sprite;

    /// <summary>
    /// 実行時に再生するアニメーション
    /// </summary>
    private UISpriteAnimation m_runAnimation;

    /// <summary>
    /// 芽が出ている間のアニメーション
    /// </summary>
    private UISpriteAnimation m_leafAnimation;

    /// <summary>
    /// 汎用タイマー
    /// </summary>
    private Timer m_timer = new Timer();

    /// <summary>
    /// 移動用。初期位置
    /// </summary>
    private Vector3 m_moveStartPosition = Vector3.zero;

    /// <summary>
    /// 移動用。目標地点
    /// </summary>
    private Vector3 m_moveTargetPosition = Vector3.zero;

    /// <summary>
    /// 種子の種類
    /// </summary>
    private Mandragora.ESeedType m_seedType;

    /// <summary>
    /// 種子のレベル
    /// </summary>
    private int m_seedLevel;

    /// <summary>
    /// 見た目のID
    /// </summary>
    private int m_mandragoraID;

    /// <summary>
    /// 再生成用の要素の高さ情報
    /// </summary>
    private int m_pointHeightIndex;

    /// <summary>
    /// 再生成用の要素の幅情報
    /// </summary>
    private int m_pointWidthIndex;

    /// <summary>
    /// 成長固定モードであるか
    /// </summary>
    private bool m_growFixMode;

    /// <summary>
    /// 成長カウンター
    /// </summary>
    private float m_plantTimer;

    /// <summary>
    /// 芽吹くまでの時間
    /// </summary>
    private float m_buddingTime;

    /// <summary>
    /// 収穫を直接されたか
    /// </summary>
    private bool m_cropped;

    /// <summary>
    /// パワーを溜めるエフェクト
    /// </summary>
    private List<GameObject> m_powerEffectList = new List<GameObject>();

    /// <summary>
    /// 継続して再生するエフェクト
    /// </summary>
    private GameObject m_energyEffect;

    /// <summary>
    /// 動いているアニメーション
    /// </summary>
    private UITweener m_idleUITweener;

    /// <summary>
    /// 状態遷移機械
    /// </summary>
    private FSMState m_fsmState = new FSMState();

    #endregion

    #region Properties

    /// <summary>
    /// 初期化用のID
    /// </summary>
    public int InitID{get;set;}

    /// <summary>
    /// 初期化の経過時間
    /// </summary>
    public float InitElapsedGrowTime{get;set;}

    /// <summary>
    /// 初期化する高さ情報
    /// </summary>
    public int InitPointHeightIndex{get;set;}

    /// <summary>
    /// 初期化する幅情報
    /// </summary>
    public int InitPointWidthIndex{get;set;}

    /// <summary>
    /// 初期化する種子の種類
    /// </summary>
    public Mandragora.ESeedType InitSeedType{get;set;}

    /// <summary>
    /// 初期化する種子のレベル
    /// </summary>
    public int InitSeedLevel{get; set;}

    /// <summary>
    /// 初期化する収穫の固定モードか
    /// </summary>
    public bool InitGrowFixMode{get;set;}

    /// <summary>
    /// 現在のマンドラゴンラのID
    /// </summary>
    public int MandragoraID
    {
      get
      {
        return m_mandragoraID;
      }
      // Mirroring the value into the debug field keeps Debug_ChangeMandragora from seeing a
      // difference until the inspector value is edited by hand.
      private set
      {
        m_mandragoraID = value;
        m_debugMandragoraID = value;
      }
    }

    /// <summary>
    /// 触れるか
    /// </summary>
    public bool TouchCollision
    {
      get
      {
        // Reads as false when there is no Collider, so callers cannot tell a disabled collider
        // from a missing one.
        Collider collider = GetComponent<Collider>();
        return collider != null ? collider.enabled : false;
      }
      set
      {
        Collider collider = GetComponent<Collider>();
        if(collider != null)
        {
          collider.enabled = value;
        }
      }
    }

    /// <summary>
    /// 向いている方向
    /// </summary>
    public EDir Direction
    {
      get
      {
        // Facing comes from the sign of the x scale: zero or positive means Left, negative means
        // Right.
        return transform.localScale.x >= 0 ? EDir.Left : EDir.Right;
      }
      set
      {
        var localScale = transform.localScale;
        // Flips the sign only when it disagrees with the requested side. For example, x = 2 set to
        // Right becomes -2, and setting Right again leaves -2 unchanged.
        if(value == EDir.Left && localScale.x < 0 || value == EDir.Right && localScale.x >= 0)
        {
          localScale.x = -localScale.x;
          transform.localScale = localScale;
        }
      }
    }

    /// <summary>
    /// 種子状態の情報
    /// </summary>
    private Mandragora.SeedInformation SeedInfo
    {
      get
      {
        // Looked up on every access from the table, using the current seed type.
        return Singleton<Mandragora.SeedTable>.Instance.GetInformation(m_seedType);
      }
    }

    /// <summary>
    /// 現在のレベルの種子状態の情報
    /// </summary>
    private Mandragora.SeedLevelInformation SeedLevelInfo
    {
      get
      {
        // Uses m_seedLevel at call time, so reads made after ++m_seedLevel in State_Charge return
        // the new level's data.
        Mandragora.SeedLevelInformation ret = SeedInfo.GetLevelInformation(m_seedLevel);
        VallaraDebug.NullAssert(ret, "Not found LeveInfo! seed=" + m_seedType + ", level=" + m_seedLevel);
        return ret;
      }
    }

    /// <summary>
    /// 芽吹きが完了したときのコールバック
    /// </summary>
    public event System.Action<int> OnFinishedGrowUp
      = (int id) => {};

    #endregion

    #region MonoBehaviour's function

    /// <summary>
    /// Adds two sprite animation components to the sprite's object, one for running and one for the
    /// leaf. Both start disabled and are enabled by the state handlers. States are registered last
    /// so that Start's ChangeState calls find them.
    /// </summary>
    private void Awake()
    {
      // UISpriteが置かれている物を取得しておく
      m_sprite = GetComponentInChildren<UISprite>();
      VallaraDebug.NullAssert(m_sprite, "Not found UISprite!");
      GameObject go = m_sprite.gameObject;

      // スプライト名をリセット
      m_sprite.spriteName = string.Empty;

      // 実行アニメとして使うアニメを、あらかじめ付けておく
      m_runAnimation = go.AddComponent<UISpriteAnimation>();
      // Stays off until State_Core_Begin switches to the running frames.
      m_runAnimation.enabled = false;
      m_runAnimation.framesPerSecond = m_runAnimationSpeed;
      m_runAnimation.SnapFlag = false;

      // アニメ
      m_leafAnimation = go.AddComponent<UISpriteAnimation>();
      m_leafAnimation.enabled = false;
      m_leafAnimation.SnapFlag = false;

      // アニメをセット
      RegistryState();
    }

    private void Start()
    {
      // 基本情報を反映
      MandragoraID = InitID;
      m_pointHeightIndex = InitPointHeightIndex;
      m_pointWidthIndex = InitPointWidthIndex;
      m_seedType = InitSeedType;
      m_seedLevel = InitSeedLevel;
      m_plantTimer = InitElapsedGrowTime;
      // Total time to bud at the starting level. State_Grow compares it with m_plantTimer, which
      // starts at the restored elapsed time, so a plant restored past this time leaves Grow on its
      // first update.
      m_buddingTime = SeedInfo.ComputeSumBlossomTime(m_seedLevel);
      m_growFixMode = InitGrowFixMode;

      // スプライトの深度をリセット
      ResetSpriteDepth();

      // An ID above zero means the final mandragora is already decided. Fixed-growth mode still
      // starts in Grow even when an ID is set.
      if(MandragoraID > 0 && !m_growFixMode) // 完成確定
      {
        m_fsmState.ChangeState(State_Idle);
      }
      else
      { // まだ成長最中
        m_fsmState.ChangeState(State_Grow);

        // 力をためているならエフェクトを生成
        if(m_seedLevel > 0 && m_energyEffect == null)
        {
          // A seed level above zero means power was charged before, so the persistent energy
          // effect is restored.
          m_energyEffect = CreateEffect(m_effectInfo.EnergyPath);
        }
      }
    }

    private void Update()
    {
      // The state update runs before time advances, so State_Grow tests the timer value from the
      // previous frame.
      m_fsmState.Update();
      TimeProgress(Time.deltaTime);
    }

    private void OnDestroy()
    {
      ClearEnergyEffect();
      ClearPowerEffect();
    }

    #endregion

    #region help method

    /// <summary>
    /// 経過時間を通知
    /// </summary>
    /// <param name="i_elapsedTime">1フレームで経過した時間</param>
    public void TimeProgress(float i_elapsedTime)
    {
      // In fixed-growth mode the timer keeps its initial value, so Grow leaves only by charging,
      // ForceGrow or ConvertMandragora.
      if(m_growFixMode)
      {
        return;
      }

      m_plantTimer += i_elapsedTime;
      // Clamped to 0 through 365 days in seconds (31,536,000), so negative steps cannot take it
      // below zero.
      m_plantTimer = Mathf.Clamp(m_plantTimer, 0.0f, MAX_PLANT_TIME);
    }

    /// <summary>
    /// Mandragoraが触られたら
    /// </summary>
    public bool TouchMandragora()
    {
      // Returns true only when a harvest starts. Touching a sprout begins charging and returns
      // false; touching in any other state does nothing.
      bool ret = false;
      if(m_fsmState.IsCurrent(State_Grow))
      {
        m_fsmState.ChangeState(State_Charge);
      }
      else if(CanCore())
      {
        m_fsmState.ChangeState(State_Core);
        ret = true;
      }

      return ret;
    }

    /// <summary>
    /// 触るのをやめた
    /// </summary>
    public void ReleaseMandragora()
    {
      // Releasing drops back to Grow, unless Break is already pending as the next state, so a
      // charge that overflowed is not undone.
      if(m_fsmState.IsCurrent(State_Charge)
        && !m_fsmState.IsNext(State_Break))
      {
        m_fsmState.ChangeState(State_Grow);
      }
    }

    /// <summary>
    /// マンドラゴラを採取して良いか
    /// </summary>
    public bool CanCore()
    {
      // Harvesting needs a settled Idle state with no pending transition.
      return m_fsmState.IsCurrent(State_Idle)
        && m_fsmState.IsNext(null);
    }

    /// <summary>
    /// 芽が生えているか
    /// </summary>
    /// <returns></returns>
    public bool IsSprout()
    {
      return m_fsmState.IsCurrent(State_Grow)
        || m_fsmState.IsCurrent(State_Charge);
    }

    /// <summary>
    /// 早送り成長
    /// </summary>
    public void ForceGrow()
    {
      if(m_fsmState.IsCurrent(State_Grow)
        || m_fsmState.IsCurrent(State_Charge))
        {
          // Keeps an ID that is already positive; otherwise one is drawn at random for the current
          // seed type and level, just as natural budding does.
          if(MandragoraID <= 0)
          {
            MandragoraID = Singleton<Mandragora.MandragoraTable>.Instance.FindIDInRandom(m_seedType, m_seedLevel);
          }
          m_fsmState.ChangeState(State_Idle);
        }
    }

    /// <summary>
    /// マンドラゴラを強制的に別の物に変更する
    /// </summary>
    /// <param name="i_mandragoraID">変更するマンドラゴラのID。0ならば破壊</param>
    public void ConvertMandragora(int i_mandragoraID)
    {
      // An ID above zero requests Idle, whose begin handler reskins the sprite. Zero or below
      // requests Crop, which destroys the object.
      MandragoraID = i_mandragoraID;
      if(i_mandragoraID > 0)
      {
        m_fsmState.ChangeState(State_Idle);
      }
      else
      {
        m_fsmState.ChangeState(State_Crop);
      }
    }

    /// <summary>
    /// スプライトの深度を再設定する
    /// </summary>
    /// <param name="i_depth"></param>
    public void SetSpriteDepth(int i_depth)
    {
      // Depth is offset by the row height index so that rows draw in order. For example, row 2
      // with depth 5 gives 7.
      m_sprite.depth = InitPointHeightIndex + i_depth;
    }

    /// <summary>
    /// スプライトの深度を初期値に戻す
    /// </summary>
    public void ResetSpriteDepth()
    {
      // With DEFAULT_DEPTH 30, row 2 gets depth 32.
      m_sprite.depth = InitPointHeightIndex + DEFAULT_DEPTH; 
    }

    /// <summary>
    /// 力をためる際のパーティクルエフェクトを作る
    /// </summary>
    public void CreatePowerEffect()
    {
      // Each call adds one more effect; all of them are destroyed together by ClearPowerEffect.
      m_powerEffectList.Add(CreateEffect(m_effectInfo.PowerPath));
    }

    /// <summary>
    /// パワー溜めのエフェクトをクリアする
    /// </summary>
    public void ClearPowerEffect()
    {
      foreach(GameObject effect in m_powerEffectList)
      {
        Destroy(effect);
      }

      // Clearing the list after destroying the effects lets later calls start from an empty list.
      m_powerEffectList.Clear();
    }

    /// <summary>
    /// 合体した時のエフェクトを作る
    /// </summary>
    public void CreateUniteEffect()
    {
      ClearEnergyEffect();
      // The previous energy effect is cleared first, so only one persistent effect is held at a
      // time.
      m_energyEffect = CreateEffect(m_effectInfo.UnitePath);
    }
    /// <summary>
    /// エネルギーのエフェクトをクリアする
    /// </summary>
    public void ClearEnergyEffect()
    {
      if(m_energyEffect != null)
      {
        Destroy(m_energyEffect);
        m_energyEffect = null;
      }
    }

    #endregion

    #region private function
    /// <summary>
    /// LeafのSpriteをセットアップする
    /// </summary>
    private void ApplyLeafSprite()
    {
      // Spriteをセット
      m_leafAnimation.namePrefix = SeedLevelInfo.Sprite;

      // スピードをセット
      m_leafAnimation.framesPerSecond = SeedLevelInfo.AnimationSpeed;
      m_leafAnimation.loop = true;
      m_leafAnimation.enabled = true;
      // Restarts from the current frame index, so a level change swaps frames without jumping to
      // frame 0.
      m_leafAnimation.ResetToBeginning(m_leafAnimation.AnimationIndex);
    }

    /// <summary>
    /// 成長地点を新しく更新
    /// </summary>
    private void ApplyGrowPoint()
    {
      // Stores this cell's ID and seed level in the grow point manager, by height and width index.
      Singleton<Mandragora.GrowPointManager>.Instance.SetEditGrowPointInformation(m_pointHeightIndex, m_pointWidthIndex, MandragoraID, m_seedLevel);
    }

    /// <summary>
    /// 成長地点を削除
    /// </summary>
    private void DeleteGrowPoint()
    {
      Singleton<Mandragora.GrowPointManager>.Instance.ClearGrowPointInformation(m_pointHeightIndex, m_pointWidthIndex);
    }

    /// <summary>
    /// 収穫マンドラゴラに登録
    /// </summary>
    private void AddCropList(int i_id)
    {
      Singleton<Mandragora.CropStorage>.Instance.AddCropStorage(i_id);
    }

    /// <summary>
    /// エフェクトを生成してアタッチ
    /// </summary>
    /// <param name="i_path"></param>
    /// <returns></returns>
    private GameObject CreateEffect(string i_path)
    {
      // The effect is given this object's parent as its parent, not this object, so
      // transform.parent must exist.
      GameObject effect = Singleton<GameSystem.ResourceCache>.Instance.LoadGameObject(i_path);

      // 親のオブジェクトの下に持ってくる
      GameSystem.GameUtility.AttachParentGameObject(ref effect, transform.parent.gameObject);
      return effect;
    }

    /// <summary>
    /// 採取カウントを加算
    /// </summary>
    private void AddCoreCount()
    {
      // m_cropped stops one mandragora from being counted twice.
      if(m_cropped)
      {
        VallaraDebug.WarningLog("Already cropped!");
        return;
      }

      // 普通のモードなら登録
      // 成長固定モードの場合は、リストに登録しない
      if(!m_growFixMode)
      {
        // Fixed-growth mode skips the crop storage but still increments the save count below.
        AddCropList(MandragoraID);
      }

      VallaraDebug.Assert(Singleton<SaveSystem.SaveVariable>.Instance.CropMandragoraList.ContainsKey(MandragoraID), "Not found CropList! id=" + MandragoraID);
      // Assumes the save list already has an entry for this ID; the assert only reports a missing
      // entry.
      Singleton<SaveSystem.SaveVariable>.Instance.CropMandragoraList[MandragoraID].Count++;

      // ノルマ更新
      Singleton<Norm.NormTable>.Instance.UpdateNorm_CropMandragora();

      // 世代解禁リストを更新
      if(Singleton<SaveSystem.SaveVariable>.Instance.CropMandragoraList[MandragoraID].Count == 1)
      {
        // A count of exactly 1 means this is the first harvest of this ID, so its generation is
        // unlocked once.
        Mandragora.MandragoraInformation info = Singleton<Mandragora.MandragoraTable>.Instance.GetInfo(MandragoraID);
        Singleton<Mandragora.MandragoraTable>.Instance.UpdateUnlockGenerationList(info.Generation);
      }

      // 採取したのでフラグを立てる
      m_cropped = true;
    }

    /// <summary>
    /// チャージが完了したノルマを通知
    /// </summary>
    private void CompleteChargeNorm()
    {
      // Seed types other than these three report no norm.
      switch(m_seedType)
      {
      case Mandragora.ESeedType.HiSpeed:
        Singleton<Norm.NormTable>.Instance.CompleteNorm("PlantSeed_04");
        break;
      case Mandragora.ESeedType.Normal:
        Singleton<Norm.NormTable>.Instance.CompleteNorm("PlantSeed_05");
        break;
      case Mandragora.ESeedType.Heavy:
        Singleton<Norm.NormTable>.Instance.CompleteNorm("PlantSeed_06");
        break;
      }
    }

    /// <summary>
    /// コア移動アニメーションが終了したら
    /// </summary>
    private void OnCoreMoved()
    {
      // Ignores a tween callback that arrives after the state has already moved on.
      if(m_fsmState.IsCurrent(State_Core))
      {
        m_fsmState.ChangeState(State_Move);
      }
    }

    /// <summary>
    /// 葉が割れるアニメーションが終わったら
    /// </summary>
    private void OnFinishLeafBreakAnimation()
    {
      // Fades the sprite to alpha 0 over m_leafAlphaTime and destroys the object when the fade
      // finishes.
      UITweener tweener = TweenAlpha.Begin(m_sprite.gameObject, m_leafAlphaTime, 0.0f);
      tweener.onFinished.Add(new EventDelegate(OnFinishLeafAlphaAnimation));
    }

    /// <summary>
    /// 葉がαで薄くなるアニメーションが終わったら
    /// </summary>
    private void OnFinishLeafAlphaAnimation()
    {
      Destroy(gameObject);
    }

    /// <summary>
    /// 状態をセット
    /// </summary>
    private void RegistryState()
    {
      // Clears earlier registrations, then registers seven states. Core, Move and Crop have no end
      // handler.
      m_fsmState.Reset();
      // 通常時は成長状態
      m_fsmState.Registry(State_Grow, State_Grow_Begin, State_Grow_End);

      // 触れて力を溜め始めた場合
      m_fsmState.Registry(State_Charge, State_Charge_Begin, State_Charge_End);

      // 力を長く溜めすぎた場合
      m_fsmState.Registry(State_Break, State_Break_Begin, State_Break_End);

      // 成長した後
      m_fsmState.Registry(State_Idle, State_Idle_Begin, State_Idle_End);

      // 収穫された時
      m_fsmState.Registry(State_Core, State_Core_Begin, null);

      // 収穫を終え、移動する時
      m_fsmState.Registry(State_Move, State_Move_Begin, null);

      // 収穫を終えた後
      m_fsmState.Registry(State_Crop, State_Crop_Begin, null);
    }

    /// <summary>
    /// 成長しているか
    /// </summary>
    private void State_Grow_Begin()
    {
      ApplyLeafSprite();

      // MAX種子で成長しきったノルマを通知
      if(m_seedLevel >= (SeedInfo.GetMaxLevel() - 1))
      {
        CompleteChargeNorm();
      }
    }
    /// <summary>
    /// 成長している間の処理
    /// </summary>
    private void State_Grow()
    {
      // すでに発芽の時間を超えている
      if(m_plantTimer >= m_buddingTime)
      {
        // The final mandragora is drawn at random only at budding, from the seed type and the
        // level reached.
        MandragoraID = Singleton<Mandragora.MandragoraTable>.Instance.FindIDInRandom(m_seedType, m_seedLevel);

        m_fsmState.ChangeState(State_Idle);
      }
    }
    /// <summary>
    /// 成長を終了
    /// </summary>
    private void State_Grow_End()
    {
    }

    /// <summary>
    /// チャージを始める
    /// </summary>
    private void State_Charge_Begin()
    {
      SingletonMonoBehaviour<Sound.SoundManger>.Instance.PlayLoopSE(Sound.ESEType.Leaf_Charge);
      // Charge time comes from the current level; each level-up resets the timer for the next
      // level.
      m_timer.Set(SeedLevelInfo.ChargeTime);
      CreatePowerEffect();
    }
    /// <summary>
    /// チャージ
    /// </summary>
    private void State_Charge()
    {
      m_timer.Update();
      if(m_timer.IsOver())
      {
        ++m_seedLevel;
        // Example with a maximum of 3: a charge from level 1 reaches 2, which is below 3, so the
        // plant levels up. A charge from level 2 reaches 3, which is not below 3, so it goes to
        // Break.
        if(m_seedLevel < SeedInfo.GetMaxLevel())
        {
          ApplyLeafSprite();
          SingletonMonoBehaviour<Sound.SoundManger>.Instance.PlayOnceSE(Sound.ESEType.Leaf_LevelUp);

          ApplyGrowPoint();

          m_timer.Set(SeedLevelInfo.ChargeTime);

          // Each level-up pushes budding back by the new level's blossom time plus its range, so
          // charging trades time for level.
          m_buddingTime += SeedLevelInfo.BlossomTime + SeedLevelInfo.BlossomTimeRange;

          CreatePowerEffect();

          // エネルギーを出していなければ生成
          if(m_energyEffect == null)
          {
            m_energyEffect = CreateEffect(m_effectInfo.EnergyPath);
          }

          // ノルマを通知
          Singleton<Norm.NormTable>.Instance.CompleteNorm("PlantSeed_03");
        }
        else
        {
          m_fsmState.ChangeState(State_Break);
        }
      }
    }
    /// <summary>
    /// チャージをやめる
    /// </summary>
    private void State_Charge_End()
    {
      SingletonMonoBehaviour<Sound.SoundManger>.Instance.StopSE(Sound.ESEType.Leaf_Charge);
      // Ending a charge, by release, by Break or by ForceGrow, stops the loop sound and removes
      // all power effects.
      ClearPowerEffect();
    }

    /// <summary>
    /// 葉が弾ける
    /// </summary>
    private void State_Break_Begin()
    {
      // The level is replaced with the bomb level so that ApplyLeafSprite picks the break frames.
      m_seedLevel = SeedInfo.GetBombLevel();
      ApplyLeafSprite();

      m_leafAnimation.ResetToBeginning(0);
      m_leafAnimation.loop = false;
      // The break animation plays once from frame 0; when it ends, the fade starts.
      m_leafAnimation.OnFinishAnimation += OnFinishLeafBreakAnimation;

      // 葉が弾けるSE再生
      SingletonMonoBehaviour<Sound.SoundManger>.Instance.PlayOnceSE(Sound.ESEType.Leaf_Bomb);

      // The cell's grow point is removed at once, although the object lives on until the fade
      // ends.
      DeleteGrowPoint();

      // This effect is not stored, so ClearEnergyEffect and OnDestroy never remove it.
      CreateEffect(m_effectInfo.BreakPath);

      ClearEnergyEffect();
    }

    /// <summary>
    /// 葉が弾けてなくなった
    /// </summary>
    private void State_Break(){}
    /// <summary>
    /// 葉の終了
    /// </summary>
    private void State_Break_End(){}

    /// <summary>
    /// 成長し終わり、動いている状態にする。
    /// 見た目やタイマー失効などの初期化処理も行う
    /// </summary>
    private void State_Idle_Begin()
    {
      ClearEnergyEffect();

      // 葉を隠す
      m_leafAnimation.enabled = false;

      // スプライトの画像を成長最終段階のものに差し替え
      Mandragora.MandragoraInformation info = Singleton<Mandragora.MandragoraTable>.Instance.GetInfo(MandragoraID);
      // The atlas is switched before the sprite name is set, so the grown sprite is found in its
      // own atlas.
      info.ChangeAtlas(m_sprite);
      m_sprite.spriteName = info.GrowSprite;
      // A bottom pivot keeps the grown sprite standing on the ground while it scales.
      m_sprite.pivot = UIWidget.Pivot.Bottom;

      // ごそごそしてるようにする
      if(m_idleUITweener != null)
      {
        // 既に同じtweenが生成しているのでリセットするだけ
        m_idleUITweener.ResetToBeginning();
      }
      else
      {
        // Created only the first time; when Idle is entered again, for example through
        // ConvertMandragora, the existing tween is reset instead. PingPong makes the scale swing
        // back and forth.
        m_idleUITweener = TweenScale.Begin(m_sprite.gameObject, info.IdleAnimeSpeed, info.GetIdleAnimationScale(m_sprite));
        m_idleUITweener.style = UITweener.Style.PingPong;
      }

      // The running frames are set here and only used once State_Core_Begin enables the run
      // animation.
      m_runAnimation.namePrefix = info.MoveSprite;

      // 合体したエフェクトを作る
      if(info.EnableUnitEffect)
      {
        // EnableUnitEffect from the mandragora info decides whether the unite effect appears.
        CreateUniteEffect();
      }

      // 成長地点情報を作成
      ApplyGrowPoint();

      // 成長済みマンドラゴラの通知
      OnFinishedGrowUp(MandragoraID);
    }
    /// <summary>
    /// 現在のマンドラゴラを実行時に変更するデバッグ用
    /// </summary>
    private void Debug_ChangeMandragora()
    {
      // Applies an inspector edit of the debug ID while Idle. An ID the table does not know is
      // reverted to the current one.
      if(MandragoraID == m_debugMandragoraID)
      {
        // 変更なし
        return;
      }

      Mandragora.MandragoraInformation info
        = Singleton<Mandragora.MandragoraTable>.Instance.GetInfo(m_debugMandragoraID);
      if(info == null)
      {
        m_debugMandragoraID = MandragoraID;
        return;
      }

      // 変更
      ConvertMandragora(m_debugMandragoraID);
    }
    /// <summary>
    /// 成長し終わり、動いている状態
    /// </summary>
    private void State_Idle(){
      // The only work while Idle is watching the debug ID.
      Debug_ChangeMandragora();
    }
    /// <summary>
    /// 成長しきった終了
    /// </summary>
    private void State_Idle_End()
    {
      // Leaving Idle removes any unite or energy effect.
      ClearEnergyEffect();
    }

    /// <summary>
    /// 収穫される時
    /// </summary>
    private void State_Core_Begin()
    {
      // 走るアニメに差し替える
      m_runAnimation.enabled = true;
      // The run animation plays once while the position tween runs; State_Move_Begin switches it
      // to looping.
      m_runAnimation.loop = false;

      // ユラユラアニメを切る
      m_idleUITweener.ResetToBeginning();
      // Core is entered only from Idle through CanCore, so the idle tween has been created by
      // State_Idle_Begin.
      m_idleUITweener.enabled = false;

      // 移動する際に底からで無くていいように、中央基準に変更
      m_sprite.pivot = UIWidget.Pivot.Center;

      // 移動を開始
      TweenPosition position = GetComponent<TweenPosition>();
      // With a TweenPosition, Move begins when the tween finishes through OnCoreMoved; without
      // one, Move is requested at once.
      if(position != null)
      {
        position.enabled = true;
        position.onFinished.Add(new EventDelegate(OnCoreMoved));
      }
      else
      {
        VallaraDebug.WarningLog("Not found TweenPosition!");
        m_fsmState.ChangeState(State_Move);
      }

      // すぐ上に別のマンドラゴラが出来る可能性があるから、判定を切っておく
      TouchCollision = false;

      // The harvest is counted before the grow point is removed, and the counting itself is
      // guarded against repeats.
      AddCoreCount();
      DeleteGrowPoint();

      // マンドラゴラの断末魔SE
      SingletonMonoBehaviour<Sound.SoundManger>.Instance.PlayOnceSE(Sound.ESEType.MandragoraRoar, Singleton<Mandragora.MandragoraTable>.Instance.GetInfo(MandragoraID).SEPitch);
    }

    /// <summary>
    /// 収穫している時
    /// </summary>
    private void State_Core(){}

    /// <summary>
    /// 収穫後、移動する時
    /// </summary>
    private void State_Move_Begin()
    {
      m_runAnimation.loop = true;
      m_runAnimation.ResetToBeginning(0);

      // Move starts from the current local position, which is where the core tween left the
      // object.
      m_moveStartPosition = transform.localPosition;
      m_moveTargetPosition = m_moveStartPosition;

      // コアが向いている方向のちょい先まで移動させて消す
      float rate = Direction == EDir.Left ? -1.0f : 1.0f;
      // Walks half the field width toward the facing side. For example, a field width of 10 facing
      // Right moves from x to x + 5.
      m_moveTargetPosition.x += rate * GameSystem.GameFixedValue.GrowFieldSize.x * 0.5f;

      // タイマーセット
      m_timer.Set(m_moveTime);
    }
    /// <summary>
    /// 収穫後、移動している時
    /// </summary>
    private void State_Move()
    {
      m_timer.Update();

      // Interpolates by the timer's elapsed fraction, reaching the target when the timer is over.
      transform.localPosition = Vector3.Lerp(m_moveStartPosition, m_moveTargetPosition, m_timer.TimePercent);
      if(m_timer.IsOver())
      {
        m_fsmState.ChangeState(State_Crop);
      }
    }

    /// <summary>
    /// 収穫終了
    /// </summary>
    private void State_Crop_Begin()
    {
      // Destroying the object triggers OnDestroy, which clears the energy and power effects.
      Destroy(gameObject);
    }
    private void State_Crop(){}

    #endregion

    #region constants
    // 埋もれる時のデフォルトの深度
    private const int DEFAULT_DEPTH = 30;

    // 収穫コアのリスト限界数
    private const int CROP_LIST_MAX = 10;

    // 経過時間の上限
    // 植えた時間ゼロから365日まで
    private const float MAX_PLANT_TIME = 60.0f * 60.0f * 24.0f * 365.0f;
    #endregion

    // エフェクトのパスに使う情報
    [System.Serializable]
    private class EffectInformation
    {
      /// <summary>
      /// The paths can be edited in the inspector and are loaded through the resource cache by
      /// CreateEffect.
      /// </summary>
      public string PowerPath { get { return m_powerPath; } }
      public string BreakPath { get { return m_breakPath; } }
      public string EnergyPath { get { return m_energyPath; } }
      public string UnitePath { get { return m_unitePath; } }

      [SerializeField]
      private string m_powerPath = "Effect/LeafEffect_Power";
      [SerializeField]
      private string m_breakPath = "Effect/LeafEffect_Break";
      [SerializeField]
      private string m_energyPath = "Effect/LeafEffect_Energy";
      [SerializeField]
      private string m_unitePath = "Effect/Unite_Energy";
    }
  }
}
