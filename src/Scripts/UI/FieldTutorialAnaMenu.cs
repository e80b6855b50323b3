/*
 * Tutorial version of FieldAnaMenu that runs three states driven by a staff cut-in. In Shake, the
 * staff arrives and shows the "ClickedSearch" messages. After the staff leaves, the hidden menu is
 * shown and Search begins, which enables GameShake and spawns a shake effect. Each frame, Search
 * checks CharacterFontTable's completion rate, and once it exceeds ShowWebButtonPercent the state
 * moves to SearchMessage, which destroys the effect and brings the staff back with
 * "CompletedHamText". When the staff leaves again, the tutorial step is saved as complete, norms
 * are updated and the game switches to the Field state.
 */
using UnityEngine;
using System;
using Vallara;
using GameSystem;
using Gameplay;
using Tutorial;
using Norm;
using CutIn;

namespace UI
{
    /// <summary>
    /// [FieldTutorialAnaMenu]のLogic.
    /// </summary>
    class FieldTutorialAnaMenu : FieldAnaMenu
    {
        //--------------------------------
        // フィールド.
        //--------------------------------
        private StaffCutIn m_staffCutIn    =null;  //カットインキャラ
        /// <summary>
        /// Exists only during Search, created on entry and destroyed on exit.
        /// </summary>
        private GameObject m_shakeObject   =null;  //ゆらめきを起こさせるオブジェクト
        
        [SerializeField]
        private string     m_shakeTutorialResource =string.Empty;  //チュートリアルのゆらめき
        
        /// <summary>
        /// The cut-in callbacks branch on this machine's current state, so the same staff events do
        /// different things in Shake and in SearchMessage.
        /// </summary>
        private FSMState m_fsmState =new FSMState();  //ステートマシン
        
        
        //--------------------------------
        // メソッド.
        //--------------------------------
        /// <summary>
        /// デフォルト処理
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
        
            //チュートリアルのステートの登録
            RegistryState();
            
            //最初は非表示にする
            HideObject();

            // Pairs with the UnlockTouch call in OnRelease.
            FieldManager.Instance.LockTouch();
            
            //キャラクターを作成
            m_staffCutIn =StaffCutIn.CreateCutIn( base.gameObject, false );
            // These handlers move the flow forward: arrival shows messages, the end of the
            // messages hides the staff, and the staff's exit changes state.
            m_staffCutIn.OnEndComesUp           +=OnEndComesUpStaff;            
            m_staffCutIn.OnEndMessage           +=OnEndMessage;
            m_staffCutIn.OnEndReturn            +=OnEndReturnStaff;
        }

        /// <summary>
        /// 起動するときの処理
        /// </summary>
        private void Start()
        {
            // The first state is entered in Start, after Awake has created the cut-in that
            // State_Shake_Begin calls.
            m_fsmState.ChangeState( State_Shake );
        }
        
        /// <summary>
        /// 更新
        /// </summary>
        protected override void Update()
        {
            base.Update();
        
            // Runs the current state's per-frame method; only State_Search does any work.
            m_fsmState.Update();
        }

        protected override void OnRelease()
        {
            base.OnRelease();

            FieldManager.Instance.UnlockTouch();
        }


        /// <summary>
        /// ステートの登録
        /// </summary>
        private void RegistryState()
        {
            // Each state is registered with its begin and end methods, which ChangeState relies on
            // to run entry and exit steps.
            m_fsmState.Registry( State_Shake,        State_Shake_Begin,          State_Shake_End );
            m_fsmState.Registry( State_Search,       State_Search_Begin,         State_Search_End );
            m_fsmState.Registry( State_SearchMessage, State_SearchMessage_Begin,  State_SearchMessage_End );          
        }
        
        
        /// <summary>
        /// チュートリアルのゆらめきを作成
        /// </summary>
        private GameObject CreateTutorialObject()
        {
            // Loads the shake effect resource and parents it under this menu; State_Search_End
            // destroys it.
            GameObject obj =Singleton<ResourceCache>.Instance.LoadGameObject( m_shakeTutorialResource );
            GameUtility.AttachParentGameObject( ref obj, this.gameObject );
            return obj;
        }
        
        /// <summary>
        /// 復帰（チュートリアル中は何もしない）
        /// </summary>
        public override void OnReturn()
        {
        }
        
        //================================
        // Event受取.
        //================================
        /// <summary>
        /// カットインきた時に会話開始
        /// </summary>
        private void OnEndComesUpStaff( StaffCutIn i_cutIn )
        {
            if( m_fsmState.IsCurrent(State_Shake) ){
                // The message key depends on the state: ClickedSearch in Shake and
                // CompletedHamText in SearchMessage; no messages are shown in Search.
                m_staffCutIn.ShowMessageWindow( EMessageWindowType.SmallForStaff, Singleton<StaffMessageTable>.Instance.GetMessageList("ClickedSearch") );
            }
            else if( m_fsmState.IsCurrent(State_SearchMessage) ){
                m_staffCutIn.ShowMessageWindow( EMessageWindowType.SmallForStaff, Singleton<StaffMessageTable>.Instance.GetMessageList("CompletedHamText") );
            }
        }
        
        /// <summary>
        /// 表示し終わったら後ろに戻る
        /// </summary> 
        private void OnEndMessage( StaffCutIn i_cutIn )
        {
            // Hiding the staff after the messages leads to OnEndReturnStaff, which advances the
            // state.
            m_staffCutIn.HideStaff();
        }

        /// <summary>
        /// カットインが帰る
        /// </summary>
        private void OnEndReturnStaff( StaffCutIn i_cutIn )
        {
            if( m_fsmState.IsCurrent(State_Shake) ){
                // The menu, hidden since Awake, appears only after the first staff visit, and
                // Search starts then.
                ShowObject();
                m_fsmState.ChangeState( State_Search );
            }
            else if( m_fsmState.IsCurrent(State_SearchMessage) ){
                //チュートリアル完了
                Singleton<SaveSystem.SaveVariable>.Instance.TutorialStep =ETutorialStep.Complete;
            
                //ノルマ更新
                Singleton<NormTable>.Instance.UpdateNormList();
                // The tutorial completion is saved and the norm list updated before the switch to
                // the Field state.
                SendCommand( EStateCommand.SwitchState, EGameState.Field.ToString() );
            }
        }
        
        //================================
        // ステート
        //================================
        //--------------------------------
        // Shake.
        //--------------------------------
        /// <summary>
        /// Shake begin
        /// </summary>
        private void State_Shake_Begin()
        {
            m_staffCutIn.ShowStaff();
        }
        
        /// <summary>
        /// Shake
        /// </summary>
        private void State_Shake()
        {
        }
        
        /// <summary>
        /// Shake end
        /// </summary>
        private void State_Shake_End()
        {            
        }
        
        //--------------------------------
        // Search.
        //--------------------------------
        /// <summary>
        /// Search begin
        /// </summary>
        private void State_Search_Begin()
        {            
            // Shake input is enabled when Search begins, together with the visual effect.
            GameShake.ShakeEnable    =true;
            m_shakeObject            =CreateTutorialObject();
        }
        
        /// <summary>
        /// Search
        /// </summary>
        private void State_Search()
        {
            // The comparison is strict, so Search continues until the rate is greater than the
            // threshold; an equal rate is not enough.
            if( Singleton<CharacterFontTable>.Instance.CompletionRate()>GameFixedValue.ShowWebButtonPercent ){
                m_fsmState.ChangeState( State_SearchMessage );
            }
        }
        
        /// <summary>
        /// Search end
        /// </summary>
        private void State_Search_End()
        {            
            //演出を破棄
            UnityEngine.Object.Destroy( m_shakeObject );
            // Cleared after destruction so the field holds no reference to the destroyed object.
            m_shakeObject =null;
        }

        //--------------------------------
        // SearchMessage.
        //--------------------------------
        /// <summary>
        /// State_SearchMessage begin
        /// </summary>
        private void State_SearchMessage_Begin()
        {            
            m_staffCutIn.ShowStaff();
        }

        /// <summary>
        /// State_SearchMessage
        /// </summary>
        private void State_SearchMessage() 
        {
        }

        /// <summary>
        /// State_SearchMessage end
        /// </summary>
        private void State_SearchMessage_End()
        {        
        }
    }
}
