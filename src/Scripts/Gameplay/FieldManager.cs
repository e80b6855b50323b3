/*
 * Keeps the hamster field in step with the saved hamster count: Awake reads the play area from a
 * BoxCollider into GameFixedValue and spawns hamster objects for the saved count, up to
 * m_maxShowHamsterCount. AddHamster, SubHamster, RegulateSpawnHamsterCount and WipeoutToHamster
 * change the saved count and the shared GameVariable.SpawnHamsterAIs list together. Each frame,
 * Update kills hamsters and plays squeals while GameShake reports shaking. Unless a
 * LockTouch/UnlockTouch counter is above zero, it also hit-tests the touch point and calls Touch
 * or ReleaseTouch on hamsters. MandragoraFalls drops mandragora sprites from above the background;
 * when the last fall ends, every hamster is sent toward the landing points, and the sprites fade
 * and are destroyed.
 */
namespace Gameplay {
    using System;
    using System.Collections.Generic;

    using UnityEngine;

    using Vallara;

    using Character;

    using Hamster;
    using Mandragora;
    using GameSystem;

    using Norm;
    using Sound;
    using SaveSystem;

    /// <summary>
    /// フィールドマネージャー
    /// </summary>
    class FieldManager : MonoBehaviour {
        #region 変数

        /// <summary>
        /// Parent of every spawned hamster. Awake reads its BoxCollider as the field bounds, and
        /// touch hit tests are done in its local space.
        /// </summary>
        [SerializeField]
        private GameObject m_characterSpawnPoint;

        [SerializeField]
        private string m_characterPath = string.Empty;

        /// <summary>
        /// Cap on hamster objects shown at once. The saved count may be larger, but no more than
        /// this many are spawned by AddHamster or used as a refill target in OnDeathHamster.
        /// </summary>
        [SerializeField]
        private int m_maxShowHamsterCount = 600;

        [SerializeField]
        private UISprite m_fieldBGObject;

        /// <summary>
        /// Lower bound in seconds between squeals while shaking; it is handed to the squeal timer's
        /// random mode in Awake together with the maximum below.
        /// </summary>
        [SerializeField]
        private float m_hamsterSquealTimeMin;

        [SerializeField]
        private float m_hamsterSquealTimeMax = 0.5f;

        /// <summary>
        /// Seconds of continued shaking between one hamster death and the next.
        /// </summary>
        [SerializeField]
        private float m_hamsterDeathShakeTime = 0.5f;

        /// <summary>
        /// Radius of the touch hit circle, in the spawn point's local units.
        /// </summary>
        [SerializeField]
        private float m_hamsterTouthRange = 150f;

        [SerializeField]
        private GameObject m_mandragoraSpawnPoint;

        [SerializeField]
        private string m_mandragoraResourcePath = string.Empty;

        [SerializeField]
        private float m_mandragoraFallTime = 2f;

        /// <summary>
        /// Curve applied to each fall tween, running from (0,0) to (1,1).
        /// </summary>
        [SerializeField]
        private AnimationCurve m_mandragoraFallCurve = new AnimationCurve(new Keyframe[]{
            new Keyframe(0, 0, 0, 1), new Keyframe(1, 1, 1, 0)
        });

        [SerializeField]
        private float m_mandragoraAlphaTime = 2.0f;

        [SerializeField]
        private Camera m_fieldCamera;



        private Timer m_shakingTimer = new Timer();

        private Timer m_hamsterSquealTimer = new Timer();

        private List<FallMandragoraInfo> m_fallMandragoraList = new List<FallMandragoraInfo>();

        /// <summary>
        /// Nesting counter for touch locks: touch is enabled only while it is zero.
        /// </summary>
        private int m_lockTouchFlag = 0;

        #endregion

        #region プロパティ

        /// <summary>
        /// シングルトンインスタンスを取得します。
        /// </summary>
        private static FieldManager s_instance = null;
        public static FieldManager Instance {
            get { return s_instance; }
            private set {
                // Permits clearing or a first assignment, so a second live FieldManager trips the
                // assertion.
                VallaraDebug.Assert(value == null || s_instance == null, "Already static instance!");
                s_instance = value;
            }
        }

        /// <summary>
        /// タッチが可能かを取得します。
        /// </summary>
        public bool EnableTouch{
            get { return m_lockTouchFlag == 0; }
        }

        #endregion

        #region イベント

        /// <summary>
        /// 起動時に呼ばれます。
        /// </summary>
        private void Awake() {
            // Instance is set before anything else in Awake, so it is available as soon as this
            // object wakes.
            Instance = this;

            VallaraDebug.NullAssert(m_fieldBGObject, "Not set m_fieldBGObject!");
            VallaraDebug.NullAssert(m_mandragoraSpawnPoint, "Not set m_mandragoraSpawnPoint!");



            //プレイヤーが動ける範囲を設定
            {
                VallaraDebug.NullAssert(m_characterSpawnPoint, "Not set m_characterSpawnPoint!");
                var box = m_characterSpawnPoint.GetComponent<BoxCollider>();
                VallaraDebug.NullAssert(box, "Not set BoxCollider!");

                // BoxCollider center and size are Vector3; assigning them to Vector2 drops z. For
                // example, center (0,0) and size (800,400) give min (-400,-200) and max (400,200).
                Vector2 min = box.center - box.size * 0.5f;
                Vector2 max = box.center + box.size * 0.5f;

                GameFixedValue.MinFieldPosition = min;
                GameFixedValue.MaxFieldPosition = max;

                //エディット中は出さない
                box.enabled = false;
            }


            // The timers are prepared before the spawn below, which uses the spawn-only flag so
            // the saved count is not added to itself again.
            m_shakingTimer.Set(m_hamsterDeathShakeTime);
            m_hamsterSquealTimer.SetRandomMode(m_hamsterSquealTimeMin, m_hamsterSquealTimeMax);


            //ハムスターを生み出す
            AddHamster(Singleton<SaveVariable>.Instance.HamsterCount, true);
        }

        /// <summary>
        /// 更新時に呼ばれます。
        /// </summary>
        private void Update() {
            // Shaking is processed even while touch is locked.
            UpdateShaking();

            if (EnableTouch) {
                UpdateTouchHamster();
            }
        }

        /// <summary>
        /// 破棄時に呼ばれます。
        /// </summary>
        private void OnDestroy() {
            Instance = null;
        }

        /// <summary>
        /// 自身がアクティブになった時に呼ばれます。
        /// </summary>
        private void OnEnable() {
        }

        /// <summary>
        /// 自身が非アクティブになった時に呼ばれます。
        /// </summary>
        private void OnDisable() {
            // Clears touches and mandragoras, then trims objects over the cap and scatters the
            // rest. With 650 listed and a cap of 600, the first 50 in list order are destroyed,
            // skipping any for which IsFont() is true. Every other non-IsFont hamster is moved to
            // a random position and forced idle.
            ReleaseTouchHamster();
            ClearMandragora();


            //出せる上限を超えています
            int hamstersCount = GameVariable.SpawnHamsterAIs.Count;
            int deleteHamsterCount = m_maxShowHamsterCount < hamstersCount ?
                                     hamstersCount - m_maxShowHamsterCount : 0;


			GameVariable.SpawnHamsterAIs.ForEach(
				delegate(HamsterAI ai) {
                    if(ai.IsFont()){
                        return;
                    }

                    if (deleteHamsterCount > 0) {
                        Destroy(ai.gameObject);

                        --deleteHamsterCount;

                    } else {
                        ai.SetPosition(GetRandomFieldPosition());
                        ai.ForceChangeIdleState();
                    }
                }
            );
        }

        #endregion



        #region パブリック関数

        /// <summary>
        /// タッチのロック
        /// </summary>
        public void LockTouch() {
            // Each LockTouch must be matched by an UnlockTouch. The child TouchScreenController is
            // disabled on every call, not only the first.
            m_lockTouchFlag++;
            VallaraDebug.Log("LockTouch : " + m_lockTouchFlag);

            TouchScreenController ctr = GetComponentInChildren<TouchScreenController>();
            if(ctr != null){
                ctr.EnableTouch = false;
            }
        }


        /// <summary>
        /// タッチのロック解除
        /// </summary>
        public void UnlockTouch() {
            // The child controller is only re-enabled when the count reaches zero. Two locks and
            // one unlock leave the count at 1, with touch still off. An extra unlock goes to -1
            // and is clamped back to 0.
            m_lockTouchFlag--;
            VallaraDebug.Log("UnlockTouch : " + m_lockTouchFlag);

            if (m_lockTouchFlag <= 0) {
                TouchScreenController ctr = GetComponentInChildren<TouchScreenController>();
                if (ctr != null) {
                    ctr.EnableTouch = true;
                }

                m_lockTouchFlag = 0;
            }
        }


        /// <summary>
        /// 飼育するハムスターを増増やします。
        /// </summary>
        /// <param name="i_count">増やす数。</param>
        public void AddHamster(ulong i_count) {
            AddHamster(i_count, false);
        }


        /// <summary>
        /// 飼育するハムスターを増増やします。
        /// </summary>
        /// <param name="i_count">増やす数。</param>
        public void AddHamster(ulong i_count, bool i_spawnOnlyFlag) {
            // i_count is unsigned, so this only returns for zero.
            if (i_count <= 0) {
                return;
            }


            // When the flag is false, the addition is recorded in the save data and the norm table
            // is updated. The spawn-only path from Awake skips this step.
            if(i_spawnOnlyFlag == false){
                //ハムスター数の更新
                Singleton<SaveVariable>.Instance.HamsterCount += i_count;
                Singleton<SaveVariable>.Instance.AddHamsterCount += i_count;


                //ノルマを更新
                Singleton<NormTable>.Instance.UpdateNorm_AddHamster();
            }
           

            //空いている分だけ出す
           ulong spawnCount = GameVariable.SpawnHamsterAIs.Count < m_maxShowHamsterCount ?
                              (ulong)m_maxShowHamsterCount - (ulong)GameVariable.SpawnHamsterAIs.Count : 0;

            // Spawns only into free slots. With 580 shown, a cap of 600 and i_count 50, the free
            // space is 20 and 20 are spawned. The other 30 exist only in the saved count.
            ulong addSpawnCount = i_count < spawnCount ? i_count : spawnCount;
            for (ulong i = 0; i < addSpawnCount; ++i) {
                SpawnCharacter(GetRandomFieldPosition());
            }
        }


        /// <summary>
        /// 飼育するハムスターを減らします。
        /// </summary>
        /// <param name="i_count">減らす数。</param>
        public void SubHamster(ulong i_count) {
            //いない分だけ消す
            i_count = i_count > Singleton<SaveVariable>.Instance.HamsterCount ? Singleton<SaveVariable>.Instance.HamsterCount : i_count;
            // i_count was clamped to the saved count first, so this cannot underflow. For example,
            // a saved count of 10 and a request of 15 leave the saved count at 0.
            Singleton<SaveVariable>.Instance.HamsterCount -= i_count;


            //エディット時はこのルートに入らない
            ulong hamsterCount = (ulong)GameVariable.SpawnHamsterAIs.Count;
            // If the objects shown do not exceed the new saved count, no object needs to go.
            if (hamsterCount <= Singleton<SaveVariable>.Instance.HamsterCount) {
                return;
            }


            // Removes from the front of the list, oldest first. With 600 shown and 550 saved, 50
            // are destroyed. Each is taken out of the list before Destroy, so index 0 is a
            // different hamster on the next pass.
            ulong destroyCount = hamsterCount - Singleton<SaveVariable>.Instance.HamsterCount;
            for (ulong j = 0; j < destroyCount; ++j) {
                GameObject removeObj = GameVariable.SpawnHamsterAIs[0].gameObject;
                GameVariable.SpawnHamsterAIs.Remove(removeObj.GetComponent<HamsterAI>());

                Destroy(removeObj);
            }
        }


        /// <summary>
        /// 出現させているハムスターの数を調整します。
        /// </summary>
        /// <param name="i_count">調整するハムスター数。</param>
        public void RegulateSpawnHamsterCount(ulong i_count) {
            // The target is the smaller of the saved count and i_count, and only missing objects
            // are added; nothing is removed here. With 100 saved, i_count 30 and 10 shown, 20 are
            // spawned. This path does not check m_maxShowHamsterCount.
            ulong spawnCount = Singleton<SaveVariable>.Instance.HamsterCount < i_count ?
                               Singleton<SaveVariable>.Instance.HamsterCount : i_count;

            ulong spawnedCount = (ulong)GameVariable.SpawnHamsterAIs.Count;
            ulong addCount = spawnCount > spawnedCount ? spawnCount - spawnedCount : 0;
            for (ulong i = 0; i < addCount; ++i) {
                SpawnCharacter(GetRandomFieldPosition());
            }
        }


        /// <summary>
        /// マンドラゴラを落下させます。
        /// </summary>
        /// <param name="i_mandragoraIDs">マンドラゴラのIDの配列。</param>
        public void MandragoraFalls(int[] i_mandragoraIDs) {
            VallaraDebug.NullAssert(i_mandragoraIDs, "Not set i_mandragoraIDs!");

            // An empty array returns before any earlier mandragoras are cleared.
            if (i_mandragoraIDs.Length <= 0) {
                return;
            }
            // Any mandragoras from a previous drop are destroyed before the new ones are created.
            m_fallMandragoraList.ForEach(info => Destroy(info.MandragoraObj));
            m_fallMandragoraList.Clear();


            // Only the last tween created is kept for the finish callback. Every fall uses the
            // same m_mandragoraFallTime, so they all end together.
            UITweener tween = null;
            foreach (int id in i_mandragoraIDs) {

                // リソースロード
                GameObject mandragoraObj = Singleton<ResourceCache>.Instance.LoadGameObject(m_mandragoraResourcePath);
                VallaraDebug.NullAssert(mandragoraObj, "Not Created GameObject! name=" + m_mandragoraResourcePath);

                // 落下処理
                // 親登録
                GameUtility.AttachParentGameObject(ref mandragoraObj, m_mandragoraSpawnPoint);

                // マンドラゴラ情報取得
                var mandragoraInfo = Singleton<MandragoraTable>.Instance.GetInfo(id);


                // スプライト割り当て
                var sprite = GameUtility.FindComponent<UISprite>(mandragoraObj);
                VallaraDebug.NullAssert(sprite, "Not found UISprite!");


                // アトラス変更
                mandragoraInfo.ChangeAtlas(sprite);
                sprite.spriteName = mandragoraInfo.IdleSprite;


                // 位置の計算
                Vector3 tPos = GetRandomFieldPosition();
                Vector3 fPos = tPos;
                // Each sprite starts straight above its target, at the background's top edge plus
                // the sprite height. A background at y 0 with height 1000 and a sprite of height
                // 100 gives a start y of 600.
                fPos.y = m_fieldBGObject.gameObject.transform.localPosition.y +
                    m_fieldBGObject.height * 0.5f;
                fPos.y += sprite.height;


                // 落下開始
                mandragoraObj.transform.localPosition = fPos;
                tween = TweenPosition.Begin(mandragoraObj, m_mandragoraFallTime, tPos);
                tween.animationCurve = m_mandragoraFallCurve;

                // The landing point is stored so that hamsters can be sent there once the fall
                // ends.
                m_fallMandragoraList.Add(new FallMandragoraInfo(mandragoraObj, tPos));
            }


            if (tween != null) {
                tween.onFinished.Add(
                    new EventDelegate(OnFellMandragora)
                );
            }
        }


        /// <summary>
        /// ハムスターを一掃します。
        /// </summary>
        public void WipeoutToHamster() {
            // Clears the saved count before the killable hamsters die. It then records as bombed
            // the old saved count minus the number of listed hamsters that were not killable.
            // Afterwards, the saved count is set to however many hamsters remain in the list.
            ulong hamsterCount = Singleton<SaveVariable>.Instance.HamsterCount;
            Singleton<SaveVariable>.Instance.HamsterCount = 0;

            var list = GameVariable.SpawnHamsterAIs.FindAll(
                (HamsterAI ai) => { return ai.CanDeath(); }
            );

            foreach (HamsterAI ai in list) {
                ai.Death(HamsterAI.EDieType.Bomb);
            }


            //爆弾で消したハムスター数
            hamsterCount -= (ulong)(GameVariable.SpawnHamsterAIs.Count - list.Count);

            //デストロイハムスターがいた場合は消す数が違う
            Singleton<SaveVariable>.Instance.BombHamsterCount += hamsterCount;


            //ノルマを更新
            Singleton<NormTable>.Instance.UpdateNorm_BombHamster();


            //画面にいるのは腐爆弾で消せないハムスターのみ
            Singleton<SaveVariable>.Instance.HamsterCount = (ulong)GameVariable.SpawnHamsterAIs.Count;
        }

        #endregion

        #region プライベート関数

        /// <summary>
        /// ハムスターのシェイク処理を行います。
        /// </summary>
        private void UpdateShaking() {
            // With no hamsters there is nothing to do, and the death timer is not reset on this
            // path.
            if (GameVariable.SpawnHamsterAIs.Count <= 0) {
                return;
            }


            // While shaking, each time the death timer runs out, the first hamster in the list
            // whose CanDeath() is true dies and the timer restarts. The squeal timer runs
            // alongside it.
            if (GameShake.IsShaking) {
                m_shakingTimer.Update();

                //死亡
                if (m_shakingTimer.IsOver()) {
                    HamsterAI hamsterAI = GameVariable.SpawnHamsterAIs.Find(
                        (HamsterAI ai) => { return ai.CanDeath(); }
                    );

                    if (hamsterAI != null) {
                        hamsterAI.Death(HamsterAI.EDieType.Dead);
                    }

                    m_shakingTimer.Reset();
                }


                //ハムスターの鳴き声
                m_hamsterSquealTimer.Update();
                if (m_hamsterSquealTimer.IsOver()) {
                    SingletonMonoBehaviour<SoundManger>.Instance.PlayOnceSE(ESEType.HamsterSqueal);
                    m_hamsterSquealTimer.Reset();
                }

            } else {
                // Stopping the shake resets only the death timer, so the next shake waits the full
                // time before its first death.
                m_shakingTimer.Reset();
            }
        }


        /// <summary>
        /// ハムスターのタッチ処理を行います。
        /// </summary>
        private void UpdateTouchHamster() {
            //単純なタッチの消えた判定
            if (!GameInput.IsScreenTouch()) {
                // Releasing all touched hamsters when the finger lifts keeps no hamster stuck in a
                // touched state.
                ReleaseTouchHamster();
                return;
            }


            //Androidでの対策。UIが前面にある場合はそちらを優先する。
            if (UICamera.hoveredObject != null) {
                // If a UI element other than the field background is under the pointer, the touch
                // goes to the UI and hamsters are released.
                if (UICamera.hoveredObject != m_fieldBGObject.gameObject) {
                    ReleaseTouchHamster();
                    return;
                }
            }


            //フィールド外か
            Vector3 tpos = GameInput.GetTouchPosition();
            // Viewport coordinates outside 0..1 mean the touch is outside the field camera's
            // rectangle.
            Vector3 vpos = m_fieldCamera.ScreenToViewportPoint(tpos);
            if (vpos.x < 0 || vpos.x > 1 ||
                vpos.y < 0 || vpos.y > 1) {

                ReleaseTouchHamster();
                return;
            }


            //ローカル座標に変換して判定
            Transform fieldTransform = m_characterSpawnPoint.transform;

            // Screen position is converted to world space and then into the spawn point's local
            // space, the same space as each hamster's localPosition.
            Vector3 touchScreenPos = m_fieldCamera.ScreenToWorldPoint(tpos);
            touchScreenPos = fieldTransform.InverseTransformPoint(touchScreenPos);


            //接触したものを集める。タッチ中の判定なら処理しない
            List<HamsterAI> currentTouchAIs = GameVariable.SpawnHamsterAIs.FindAll(delegate(HamsterAI ai) {
                Vector3 hpos = ai.transform.localPosition;

                // A hamster counts as touched when its local position lies within
                // m_hamsterTouthRange of the touch point.
                return GameUtility.IsHitOfCircle(touchScreenPos, hpos, m_hamsterTouthRange);
            });


            //タッチから離れたものを解除
            GameVariable.TouchHamsterAIs.ForEach(
                delegate(HamsterAI ai) {
                    // A hamster that is still hit is dropped from the new set so it is not touched
                    // twice. A previously touched hamster that is no longer hit is released.
                    if (currentTouchAIs.Contains(ai)) {
                        currentTouchAIs.Remove(ai);
                        return;
                    }

                    ai.ReleaseTouch();
                }
            );


            //新規処理
            currentTouchAIs.ForEach(
                delegate(HamsterAI ai) {
                    // Whatever remains in the set is newly hit this frame.
                    ai.Touch();
                }
            );
        }


        /// <summary>
        /// ゲームオブジェクトを追加します。
        /// </summary>
        /// <param name="i_spawnPos">出現座標。</param>
        private HamsterAI SpawnCharacter(Vector2 i_spawnPos) {
            GameObject go = Singleton<ResourceCache>.Instance.LoadGameObject(m_characterPath);
            VallaraDebug.NullAssert(go, "Not Created GameObject! name=" + m_characterPath);

            string chaName = Singleton<HamsterTable>.Instance.GetRandomName();

            // The list count before adding gives the suffix, so with 7 listed the name ends in
            // "_007".
            go.name = chaName + "_" + GameVariable.SpawnHamsterAIs.Count.ToString("D3");
            Transform goTrans = go.transform;
            goTrans.localPosition = i_spawnPos;

            GameUtility.AttachParentGameObject(ref go, m_characterSpawnPoint);

            HamsterAI ai = go.GetComponent<HamsterAI>();
            VallaraDebug.NullAssert(ai, "Not found HamsterAI!");
            ai.HamsterName = chaName;

            // Subscribing here is what routes every death to OnDeathHamster, which keeps the list
            // and saved count in step.
            ai.OnDeath += OnDeathHamster;

            // The hamster joins the shared list last, after it is named, parented and wired.
            GameVariable.SpawnHamsterAIs.Add(ai);

            return ai;
        }


        /// <summary>
        /// フィールド内のランダムな座標を取得します。
        /// </summary>
        /// <returns></returns>
        private Vector3 GetRandomFieldPosition() {
            // Uses the bounds written in Awake, so calls before Awake see whatever GameFixedValue
            // held. The Vector2 result is widened with z = 0.
            Vector2 min = GameFixedValue.MinFieldPosition;
            Vector2 max = GameFixedValue.MaxFieldPosition;

            return GameUtility.GetRandomVector2(min, max);
        }


        /// <summary>
        /// タッチしているハムスターを解除します。
        /// </summary>
        private void ReleaseTouchHamster() {
            // Only calls ReleaseTouch; this method never removes hamsters from TouchHamsterAIs
            // itself.
            GameVariable.TouchHamsterAIs.ForEach(
                delegate(HamsterAI ai) {
                    ai.ReleaseTouch();
                }
            );
        }


        /// <summary>
        /// マンドラゴラを削除する
        /// </summary>
        private void ClearMandragora() {
            // Destroys every child of the mandragora spawn point, whether it is falling, fading or
            // landed.
            foreach (Transform child in m_mandragoraSpawnPoint.transform) {
                Destroy(child.gameObject);
            }
        }


        /// <summary>
        /// ハムスターが死んだ時に呼ばれます。
        /// </summary>
        /// <param name="i_ai"></param>
        private void OnDeathHamster(HamsterAI i_ai) {
            //ハムちゃん数更新
            if (Singleton<SaveVariable>.Instance.HamsterCount > 0) {
                // Guarded because the count is unsigned and may already be 0, for example after
                // WipeoutToHamster.
                Singleton<SaveVariable>.Instance.HamsterCount--;
            }


            GameVariable.SpawnHamsterAIs.Remove(i_ai);
            // After removal, one replacement is spawned only if fewer than the cap are shown and
            // at least the cap remain saved. With a cap of 600, a death taking the saved count
            // from 700 to 699 and the objects shown to 599 spawns one; with only 500 saved,
            // nothing is spawned.
            GameVariable.TouchHamsterAIs.Remove(i_ai);

            //上限未満であれば、新たなハムを生成する
            if (GameVariable.SpawnHamsterAIs.Count < m_maxShowHamsterCount &&
                Singleton<SaveVariable>.Instance.HamsterCount >= (ulong)m_maxShowHamsterCount) {

                //新規生成
                SpawnCharacter(GetRandomFieldPosition());
            }
        }


        /// <summary>
        /// マンドラゴラが落下した時に呼ばれます。
        /// </summary>
        private void OnFellMandragora() {
            // Starts a fade to zero alpha on each landed mandragora and collects every landing
            // point for the hamsters.
            List<Vector3> posList = new List<Vector3>();


            UITweener tween = null;
            foreach(var info in m_fallMandragoraList){
                tween = TweenAlpha.Begin(info.MandragoraObj, m_mandragoraAlphaTime, 0.0f);
                posList.Add(info.Position);
            }


            // The callback sits on the last fade only; every fade uses m_mandragoraAlphaTime, so
            // they finish together.
            if (tween != null) {
                tween.onFinished.Add(
                    new EventDelegate(OnFinishAlphaMandragora)
                );
            }


            //ハムスター側に強制で行かせる
            GameVariable.SpawnHamsterAIs.ForEach(delegate(HamsterAI ai) {
                // Every listed hamster receives the full list of landing points.
                ai.ForceChangeEatState(posList);
            });
        }


        /// <summary>
        /// マンドラゴラがアルファになった時に呼ばれます。
        /// </summary>
        private void OnFinishAlphaMandragora() {
            // Runs after the fade, destroying the faded objects and emptying the list for the next
            // drop.
            foreach (var info in m_fallMandragoraList) {
                Destroy(info.MandragoraObj);
            }

            m_fallMandragoraList.Clear();
        }

        #endregion

        /// <summary>
        /// Pairs a falling mandragora object with its landing point; both are set only through the
        /// constructor.
        /// </summary>
        private class FallMandragoraInfo {
            public GameObject MandragoraObj { get; private set; }
            public Vector3 Position { get; private set; }

            public FallMandragoraInfo(GameObject i_obj, Vector3 i_pos) {
                this.MandragoraObj = i_obj;
                this.Position = i_pos;
            }
        }

    }
}
