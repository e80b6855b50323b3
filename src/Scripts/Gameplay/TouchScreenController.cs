/*
 * Drives pinch zoom for a UIPanel view. Pinch events from an input layer added in Start change a
 * zoom value m_pinchPosition in 0..1. Each Update maps that value linearly onto
 * m_zoomScaleMin..m_zoomScaleMax and applies it as a uniform scale of m_ctrlTransform. When the
 * panel clips, the same update pulls this object's local position and the panel's clip offset back
 * inside a limit that grows with the zoom value. EnableTouch gates pinch handling and also
 * switches any UIScrollView on the same object.
 */
using UnityEngine;
using Vallara;

namespace Gameplay
{
	public class TouchScreenController : MonoBehaviour
	{
		// -------------------------------------------------------------------
		// public accesser

		public bool EnableTouch
		{
			// Besides storing the flag, mirrors it onto a UIScrollView on the same GameObject when
			// there is one, so turning touch off also stops scroll dragging.
			set
			{
				m_enableTouch = value;

				UIScrollView scrollView = GetComponent<UIScrollView>();
				if( scrollView != null )
				{
					scrollView.enabled = value;
				}
			}
			get{ return m_enableTouch; }
		}

		// -------------------------------------------------------------------
		// accesors

		private Vector3 CtrlScale
		{
			// Every write in this class sets x, y and z to the same value, so reading x alone
			// stands for the whole scale.
			set
			{
				VallaraDebug.NullAssert( m_ctrlTransform, "Not set m_ctrlTransform!" );
				m_ctrlTransform.localScale = value;
			}
			get
			{
				VallaraDebug.NullAssert( m_ctrlTransform, "Not set m_ctrlTransform!" );
				return m_ctrlTransform.localScale;
			}
		}

		// -------------------------------------------------------------------
		/// <summary>
		/// 初期化
		/// </summary>
		private void Awake()
		{
			// UpdateCameraZoom uses m_panel without a null check, so a UIPanel must sit on this
			// GameObject; Unity runs Awake before Start, where the first zoom update happens.
			m_panel = GetComponent<UIPanel>();
			VallaraDebug.NullAssert( m_panel, "Not found UIPanel!" );
		}

		// -------------------------------------------------------------------	
		// Use this for initialization
		private void Start()
		{
			// Clamps the current scale into the zoom range; UpdateCameraZoom just below then sets
			// the scale again from m_pinchPosition.
			float s = CtrlScale.x;
			s = Mathf.Clamp( s, m_zoomScaleMin, m_zoomScaleMax );
			CtrlScale = new Vector3( s, s, s );

			m_pinchPosition = Mathf.Clamp01( m_pinchPosition );
			UpdateCameraZoom();

			// Pinch events reach this component only through this layer, which OnDestroy removes
			// again.
			m_inputLayer = GameSystem.GameInput.AddInputLayer( 300, new Rect( 0f, 0f, 2048f, 2048f ) );
			m_inputLayer.EventPinchStart += OnPinchStart;
			m_inputLayer.EventPinchMove += OnPinchMove;
			m_inputLayer.EventPinchEnd += OnPinchEnd;
		}

		// -------------------------------------------------------------------	
		/// <summary>
		/// フレーム更新
		/// </summary>
		private void Update()
		{
			// Recomputed every frame, so a change made by PinchZoom shows on the next frame.
			UpdateCameraZoom();
		}

		// -------------------------------------------------------------------	
		/// <summary>
		/// 破棄
		/// </summary>
		private void OnDestroy()
		{
			GameSystem.GameInput.RemoveInputLayer( m_inputLayer );
		}

		// -------------------------------------------------------------------	
		/// <summary>
		/// 画面ズーム更新
		/// </summary>
		private void UpdateCameraZoom()
		{
			// Worked example: with min 1, max 3 and m_pinchPosition 0.5, diff is 2 and s is 2 *
			// 0.5 + 1 = 2, giving a scale of (2, 2, 2).
			m_pinchPosition = Mathf.Clamp01( m_pinchPosition );
			float diff = m_zoomScaleMax - m_zoomScaleMin;
			float s = diff * m_pinchPosition + m_zoomScaleMin;
			CtrlScale = new Vector3( s, s, s );

			// スクロールビューのキャンセル位置を調整
			if( m_panel.clipping != UIDrawCall.Clipping.None )
			{
				// Runs only when the panel clips; then the view may not drift from the origin
				// further than the zoom allows.
				Vector3 pos = transform.localPosition;
				Vector4 clipRange = m_panel.finalClipRegion;
				Vector2 offset = m_panel.clipOffset;
				// z and w of finalClipRegion are the clip width and height, and the allowed offset
				// is that size times the zoom value: width 800 at zoom 0.5 gives limitX 400, and
				// at zoom 0 both limits are 0, so the view snaps back to the origin.
				float limitX = ( clipRange.z * m_pinchPosition );
				float limitY = ( clipRange.w * m_pinchPosition );

				if( Mathf.Abs( pos.x ) > limitX )
				{
					// Keeps the sign: pos.x -500 with limitX 400 becomes -400, and the clip offset
					// becomes 400, the negation of the position, so the clip region follows the
					// moved content.
					pos.x = pos.x >= 0 ? limitX : -limitX;
					offset.x = -pos.x;
				}

				if( Mathf.Abs( pos.y ) > limitY )
				{
					pos.y = pos.y >= 0 ? limitY : -limitY;
					offset.y = -pos.y;
				}

				// Both are written even when neither axis was out of range; they then get back
				// their unchanged values.
				transform.localPosition = pos;
				m_panel.clipOffset = offset;
			}
		}

		// -------------------------------------------------------------------	
		/// <summary>
		/// ピンチズーム
		/// </summary>
		/// <param name="i_delta"></param>
		private void PinchZoom( float i_delta )
		{
			// i_delta arrives already divided by the longer screen side. With m_pinchScale 1, a
			// delta equal to that side adds 1, the full zoom range.
			m_pinchPosition += i_delta * m_pinchScale;
			m_pinchPosition = Mathf.Clamp01( m_pinchPosition );
		}

		/// <summary>
		/// Zoom value in 0..1, where 0 means m_zoomScaleMin and 1 means m_zoomScaleMax; it is
		/// clamped in Start, in UpdateCameraZoom and after each pinch step.
		/// </summary>
		[SerializeField]
		private float m_pinchPosition;

		[SerializeField]
		private Transform m_ctrlTransform;

		[SerializeField]
		private float m_pinchScale = 1.0f;

		[SerializeField]
		private float m_zoomScaleMin = 1.0f;

		[SerializeField]
		private float m_zoomScaleMax = 3.0f;

		private GameSystem.InputLayer m_inputLayer;

		private UIPanel m_panel;
		/// <summary>
		/// Set only by OnPinchStart and checked by OnPinchMove.
		/// </summary>
		private bool m_isPinch;

		private bool m_enableTouch = true;

		// -------------------------------------------------------------------	
		// event

		/// <summary>
		/// ピンチ開始
		/// </summary>
		/// <param name="i_layer"></param>
		private void OnPinchStart( GameSystem.InputLayer i_layer )
		{
			// Pinch events are ignored while this GameObject is inactive in the hierarchy or touch
			// is disabled.
			if( !gameObject.activeInHierarchy ) return;
			if( !EnableTouch ) return;
			m_isPinch = true;
		}

		// -------------------------------------------------------------------	
		/// <summary>
		/// ピンチ移動
		/// </summary>
		/// <param name="i_layer"></param>
		/// <param name="i_delta"></param>
		private void OnPinchMove( GameSystem.InputLayer i_layer, float i_delta )
		{
			if( !gameObject.activeInHierarchy ) return;
			if( !EnableTouch ) return;
			if( !m_isPinch ) return;
			// Divides by the longer screen side, so the same share of the screen gives the same
			// zoom change in portrait and landscape; a delta of 96 on a 1920 by 1080 screen
			// becomes 0.05.
			if( Screen.width > Screen.height )
			{
				i_delta /= (float)Screen.width;
			}
			else
			{
				i_delta /= (float)Screen.height;
			}
			PinchZoom( i_delta );
		}

		// -------------------------------------------------------------------	
		/// <summary>
		/// ピンチ終了
		/// </summary>
		/// <param name="i_layer"></param>
		private void OnPinchEnd( GameSystem.InputLayer i_layer )
		{}

	}
}
