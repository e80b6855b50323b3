/*
 * Sets up one self-contained UI field: a root object with a camera and a panel, where attached
 * objects become children of the panel. Its setters push settings into the scene. The layer goes
 * into the camera's culling and event masks, the position type into a far-apart world position,
 * the mode into the presence of a scroll view, and the name into object names plus a hash used for
 * lookups. Awake fills in missing camera and panel references and fits the panel's clip region to
 * a UIRoot when present. It then replays every serialized setting through the setters so their
 * side effects apply.
 */
using UnityEngine;
using System;
namespace Gameplay
{
    public class RootFieldManager : MonoBehaviour
    {
	    /// <summary>
	    /// Name used when none is given; the generic subclass also uses it for unnamed fields.
	    /// </summary>
	    protected static readonly string DEFAULT_NAME = "NoName";

        /// <summary>
        /// World distance by which non-center fields are moved from the origin, so separate fields
        /// do not overlap.
        /// </summary>
        private const float POSITION_OFFSET = 10000;

        /// <summary>
        /// Draw order of this field's camera; Unity draws cameras with a larger depth after those
        /// with a smaller one.
        /// </summary>
        public float CameraDepth
        {
            get { return m_mainCamera.depth; }
            set { m_mainCamera.depth = value; }
        }
        /// <summary>
        /// Assigns the layer to the root, panel and camera objects, not to their children. It
        /// limits the camera to that single layer; for example, layer 8 gives a culling mask of 1
        /// &lt;&lt; 8 = 256. A UICamera on the camera gets the same mask as its event receiver
        /// mask.
        /// </summary>
        public int FieldLayer
        {
            get { return this.gameObject.layer; }
            set
            {
                this.gameObject.layer = value;
                m_mainPanel.gameObject.layer = value;
                m_mainCamera.gameObject.layer = value;
                m_mainCamera.cullingMask = 1 << value;
                UICamera uiCamera = m_mainCamera.GetComponent<UICamera>();
                if( uiCamera != null )
                {
                    uiCamera.eventReceiverMask = m_mainCamera.cullingMask;
                }
            }
        }
        public Camera MainCamera { get { return m_mainCamera; } }
        public UIPanel MainPanel { get { return m_mainPanel; } }
        public EPosition PositionType
        {
            get { return m_positionType; }
            set
            {
                m_positionType = value;
                SetPosition( value );
            }
        }
        /// <summary>
        /// Setting the name stores its string hash, which the generic subclass compares when
        /// finding fields by name. It also renames the root and panel objects, for example "MainUI"
        /// and "MainUI Panel". A null name throws at GetHashCode.
        /// </summary>
        public string FieldName
        {
            get { return m_fieldName; }
            set
            {
                m_fieldName = value;
                m_fieldNameHash = value.GetHashCode();
                this.name = value;
                m_mainPanel.name = value + " Panel";
            }
        }
        public int FieldNameHash { get { return m_fieldNameHash; } }
        /// <summary>
        /// Setting the mode applies it at once through SetMode.
        /// </summary>
        public EMode Mode
        {
            get { return m_mode; }
            set
            {
                m_mode = value;
                SetMode( value );
            }
        }
        
        #region MonoBehavior
        /// <summary>
        /// Serialized references take priority; only when one is unset is the first Camera or
        /// UIPanel on this object or its children used.
        /// </summary>
        protected virtual void Awake()
        {
            if( m_mainCamera == null )
            {
                m_mainCamera = this.GetComponentInChildren<Camera>();
                Vallara.VallaraDebug.NullAssert( m_mainCamera );
            }
            if( m_mainPanel == null )
            {
                m_mainPanel = this.GetComponentInChildren<UIPanel>();
                Vallara.VallaraDebug.NullAssert( m_mainPanel );
            }
            UIRoot uiRoot = this.GetComponent<UIRoot>();
            if( uiRoot != null )
            {
                // Keeps the clip region's center (x, y) and sets its size (z, w) to the UIRoot's
                // manual width and height.
                Vector4 clipRegion = m_mainPanel.baseClipRegion;
                clipRegion.z = uiRoot.manualWidth;
                clipRegion.w = uiRoot.manualHeight;
                m_mainPanel.baseClipRegion = clipRegion;
            }

            // These self-assignments run each setter's side effects for the serialized values.
            // They must come after the reference lookup above, because the setters use the camera
            // and panel.
            FieldName = m_fieldName;
            PositionType = m_positionType;
            Mode = m_mode;
            FieldLayer = this.gameObject.layer;
        }
        protected virtual void Update()
        {
        }
        protected virtual void OnDestroy()
        {
        }
        #endregion

        #region public method
        /// <summary>
        /// Parents the object under the panel through GameUtility, so it belongs to this field.
        /// </summary>
        public void AttachObject( GameObject i_obj )
        {
            Vallara.VallaraDebug.NullAssert( i_obj );

            GameSystem.GameUtility.AttachParentGameObject( i_obj, m_mainPanel.gameObject );
        }

        /// <summary>
        /// Checks only the panel's direct children, not deeper descendants, and returns the first
        /// matching component, or null when none has it.
        /// </summary>
        public TComponent FindChildObject<TComponent>() where TComponent : MonoBehaviour
        {
            //全てのchildObjを探索
            foreach( Transform panelTrans in m_mainPanel.transform )
            {
                TComponent component = panelTrans.GetComponent<TComponent>();
                if( component != null )
                {
                    return component;
                }
            }
            return null;
        }

        /// <summary>
        /// Also limited to the panel's direct children; a null object gives false.
        /// </summary>
        public bool IsChildOf( GameObject i_obj )
        {
            if( i_obj == null )
            {
                return false;
            }

            Vallara.VallaraDebug.NullAssert( this.MainPanel );
            
            bool result = false;
            foreach( Transform child in m_mainPanel.transform )
            {
                if( child.gameObject == i_obj )
                {
                    result = true;
                    break;
                }
            }
            return result;
        }
        
        /// <summary>
        /// Object.Destroy takes effect at the end of the frame, so the children still exist during
        /// this loop and until then.
        /// </summary>
        public void ClearAllChildObject()
        {
            foreach( Transform tCheck in m_mainPanel.transform )
            {
                UnityEngine.Object.Destroy( tCheck.gameObject );
            }
        }
        
        public Vector3 GetTouchPosition()
        {
            // Uses the current touch position from GameInput.
            return GetTouchPosition( GameSystem.GameInput.GetTouchPosition() );
        }
        /// <summary>
        /// Maps a screen position through this field's camera into world space, then into the
        /// panel's local space, giving the same coordinates as objects attached to the panel.
        /// </summary>
        public Vector3 GetTouchPosition( Vector3 i_touchPos )
        {
            //----------------------------------------------------------------------------
            // ワールド座標（ビューポート座標）からローカル座標に変換する
            //----------------------------------------------------------------------------
            Vector3 worldPos = m_mainCamera.ScreenToWorldPoint( i_touchPos );
            worldPos = this.m_mainPanel.transform.InverseTransformPoint( worldPos );
            return worldPos;
        }
        
        public UIScrollView GetScrollComponent()
        {
            return m_mainPanel.GetComponent<UIScrollView>();
        }
        #endregion

        #region private method
        /// <summary>
        /// Center and any unlisted value leave the root at the origin; Top moves it to (0, 10000,
        /// 0) and Left to (-10000, 0, 0). The world position is set, not the local one.
        /// </summary>
        private void SetPosition( EPosition i_type )
        {
            Vector3 pos = Vector3.zero;
            switch( i_type )
            {
            case EPosition.Top:
                pos = new Vector3( 0, POSITION_OFFSET, 0 );
                break;
            case EPosition.Bottom:
                pos = new Vector3( 0, -POSITION_OFFSET, 0 );
                break;
            case EPosition.Right:
                pos = new Vector3( POSITION_OFFSET, 0, 0 );
                break;
            case EPosition.Left:
                pos = new Vector3( -POSITION_OFFSET, 0, 0 );
                break;
            default: break;
            }
            this.transform.position = pos;
        }
        /// <summary>
        /// Scroll makes sure the panel has a UIScrollView, adding one only if it is missing; None
        /// destroys an existing one, which Unity removes at the end of the frame.
        /// </summary>
        private void SetMode( EMode i_type )
        {
            switch( i_type )
            {
            case EMode.Scroll:
                 UIScrollView scroll = MainPanel.GetComponent<UIScrollView>();
                 if( scroll == null )
                 {
                     MainPanel.gameObject.AddComponent<UIScrollView>();
                 }
                break;
            case EMode.None:
                 UIScrollView scroll2 = MainPanel.GetComponent<UIScrollView>();
                 if( scroll2 != null )
                 {
                     UnityEngine.Object.Destroy( scroll2 );
                 }
                break;
            default: break;
            }
        }
        #endregion

        #region SerializeField
        [SerializeField]
        private Camera m_mainCamera;            // カメラガベースオブジェクト
        [SerializeField]
        private UIPanel m_mainPanel;            // レンダリングガベースオブジェクト
        [SerializeField]
        private string m_fieldName = DEFAULT_NAME;
        [SerializeField]
        private EPosition m_positionType;
        [SerializeField]
        private EMode m_mode = EMode.None;
        #endregion
        #region enum
        public enum EMode
        {
            Scroll,
            None
        }

        public enum EPosition
        {
            Center,
            Top,
            Bottom,
            Right,
            Left,
        }
        #endregion
        #region private field
        /// <summary>
        /// Cached hash of m_fieldName, refreshed only through the FieldName setter.
        /// </summary>
        private int m_fieldNameHash;
        #endregion
    }
}
