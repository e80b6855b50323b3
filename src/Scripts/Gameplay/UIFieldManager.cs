/*
 * A UI field that can stack window panels over its main panel. PushPanel switches off the enabled
 * colliders of the current front panel, recording which ones. It then adds a new panel from a
 * prefab at a depth above everything in that front panel. PopPanel drops the top panel and
 * restores the recorded colliders of the panel now in front. An optional effect camera stays off
 * while any window panel is stacked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Gameplay
{
    public class UIFieldManager : RootFieldManagerGeneric<UIFieldManager>
    {
        public static readonly string MAINUI_FIELD_NAME = "MainUI";

        public static readonly string FIELD_RESOURCE = "GameMain/UIField";

        private const int DEPTH_INCREMENT = 100;

        #region MonoBehavior
        protected override void Awake()
        {
            base.Awake();
        }
        protected override void Update()
        {
            base.Update();
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
        #endregion

        #region public method
        /// <summary>
        /// Layer is always 0; the name, depth and position type pass through.
        /// </summary>
        public static UIFieldManager CreateField( string i_name = null
                                                  , float i_depth = 0.0f
                                                  , EPosition i_posType = EPosition.Center
                                                  )
        {
            return CreateFieldGeneric( FIELD_RESOURCE
                                       , i_name
                                       , 0
                                       , i_depth
                                       , i_posType );
        }

        public static UIFieldManager GetMainUI()
        {
            return FindField( MAINUI_FIELD_NAME );
        }

        /// <summary>
        /// The new panel goes under the camera object, not under the main panel. Its depth is the
        /// highest depth in the old front panel plus 100; a front panel at 5 with a child panel at
        /// 12 gives 112.
        /// </summary>
        public void PushPanel()
        {
            DeactivatePanel( this.FrontPanel );
            UIPanel panel = Instantiate( m_defaultPanelPrefab ) as UIPanel;
            GameSystem.GameUtility.AttachParentGameObject( panel.gameObject, this.MainCamera.gameObject );
            panel.depth = FrontPanelDepth() + DEPTH_INCREMENT;

            m_windowPanelList.Push( panel );

            if( m_effectCamera != null )
            {
                m_effectCamera.enabled = false;
            }
        }

        /// <summary>
        /// Does nothing on an empty stack. Otherwise the panel now in front, or the main panel once
        /// the stack is empty, gets its colliders back. The effect camera returns only when no
        /// window panel remains.
        /// </summary>
        public void PopPanel()
        {
            if( m_windowPanelList.Count == 0 )
            {
                return;
            }

            m_windowPanelList.Pop();

            ActivatePanel( this.FrontPanel );

            if( m_windowPanelList.Count == 0
                && m_effectCamera != null )
            {
                m_effectCamera.enabled = true;
            }
        }
        #endregion

        #region Private Method
        private UIPanel FindFrontPanel()
        {
            if( m_windowPanelList.Count == 0 )
            {
                return this.MainPanel;
            }

            return m_windowPanelList.Peek();
        }

        /// <summary>
        /// Starts from the front panel's own depth and takes the maximum over panels in it and its
        /// children, so the new panel sits above nested panels as well.
        /// </summary>
        private int FrontPanelDepth()
        {
            UIPanel frontPanel = FindFrontPanel();
            int depth = frontPanel.depth;
            UIPanel[] children = frontPanel.GetComponentsInChildren<UIPanel>();
            foreach( UIPanel child in children )
            {
                if( depth < child.depth )
                {
                    depth = child.depth;
                }
            }
            return depth;
        }

        private void ActivatePanel( UIPanel i_panel )
        {
            if( i_panel == null )
            {
                return;
            }

            // Colliders are restored only for a panel that was deactivated before; the record is
            // then removed so the panel can be deactivated again.
            CollisionInfo info = m_infoList.Find( ( CollisionInfo info_ ) => { return info_.m_panel == i_panel; } );
            if( info == null )
            {
                return;
            }

            foreach( Collider col in info.m_colliderList )
            {
                col.enabled = true;
            }

            m_infoList.Remove( info );
        }

        private void DeactivatePanel( UIPanel i_panel)
        {
            if( i_panel == null )
            {
                return;
            }

            // A panel already recorded is left as is, so a second deactivation cannot replace the
            // saved set with an empty one.
            CollisionInfo info = m_infoList.Find( ( CollisionInfo info_ ) => { return info_.m_panel == i_panel; } );
            if( info != null )
            {
                return;
            }

            // GetComponentsInChildren includes the panel's own object but skips inactive objects.
            // Only colliders enabled now are saved, so any that were already off stay off after
            // reactivation.
            List<Collider> allColliderList = new List<Collider>( i_panel.GetComponentsInChildren<Collider>() );
            List<Collider> colliderList = allColliderList.FindAll( ( Collider col ) => { return col.enabled; } );
            foreach( Collider col in colliderList )
            {
                col.enabled = false;
            }

            CollisionInfo newinfo = new CollisionInfo();
            newinfo.m_panel = i_panel;
            newinfo.m_colliderList = colliderList;
            m_infoList.Add( newinfo );
        }

        #endregion

        #region SerializeField
        [Header( "UIField" )]
        [SerializeField]
        private UIPanel m_defaultPanelPrefab;
        [SerializeField]
        private Camera m_effectCamera;
        #endregion
        #region Public Property
        public UIPanel FrontPanel { get { return FindFrontPanel(); } }
        #endregion
        #region Private Field
        /// <summary>
        /// Top of the stack is the front panel; an empty stack means the main panel is in front.
        /// </summary>
        private Stack<UIPanel> m_windowPanelList = new Stack<UIPanel>();

        /// <summary>
        /// One record for each panel whose colliders DeactivatePanel has switched off.
        /// </summary>
        private List<CollisionInfo> m_infoList = new List<CollisionInfo>();
        #endregion

        class CollisionInfo
        {
            public UIPanel m_panel;
            public List<Collider> m_colliderList = new List<Collider>();
        }
    }
}
