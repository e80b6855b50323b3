/*
 * Turns a shared array of touch points into slide, pinch and double-slide events for the touches
 * that fall inside one screen rectangle. Update is called once per frame; it claims unused touches
 * inside the rectangle, and whenever the number held changes it ends the running gesture and
 * starts a new one. Each gesture is an iterator advanced one step per Update call, so its Start,
 * Move and End events are spread over frames. EndUpdateIterator drains the iterator to force the
 * End event. A static ClipPriority shared by all layers switches off every layer whose priority is
 * not below it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vallara;

namespace GameSystem
{
	//-----------------------------------------------------------------------------
	// @brief : 入力レイヤー
	//-----------------------------------------------------------------------------
	public class InputLayer
	{
		#region Constant.
		/// <summary> デフォルトのプライオリティー </summary>
		public const int DefaultPriority = 100000;
		#endregion	// Constant.

		#region Public Member Variable.
		/// <summary>
		/// プライオリティがこの値以上なら入力を無効にする
		/// </summary>
		public static int ClipPriority { get; set; }

		/// <summary>
		/// スライドを開始した際のイベント
		/// </summary>
		public event EventSlideStartDelegate EventSlideStart = (InputLayer layer) =>
		{
		};

		/// <summary>
		/// スライド中のイベント
		/// </summary>
		public event EventSlideMoveDelegate EventSlideMove = (InputLayer layer, Vector2 delta) =>
		{
		};

		/// <summary>
		/// スライドを終了した際のイベント
		/// </summary>
		public event EventSlideEndDelegate EventSlideEnd = (InputLayer layer) =>
		{
		};

		/// <summary>
		/// ピンチを開始した際のイベント
		/// </summary>
		public event EventPinchStartDelegate EventPinchStart = (InputLayer layer) =>
		{
		};

		/// <summary>
		/// ピンチ中のイベント
		/// </summary>
		public event EventPinchMoveDelegate EventPinchMove = (InputLayer layer, float delta) =>
		{
		};

		/// <summary>
		/// ピンチを終了した際のイベント
		/// </summary>
		public event EventPinchEndDelegate EventPinchEnd = (InputLayer layer) =>
		{
		};

		/// <summary>
		/// ダブルスライドを開始した際のイベント
		/// </summary>
		public event EventDoubleSlideStartDelegate EventDoubleSlideStart = (InputLayer layer) =>
		{
		};

		/// <summary>
		/// ダブルスライド中のイベント
		/// </summary>
		public event EventDoubleSlideMoveDelegate EventDoubleSlideMove = (InputLayer layer, Vector2 delta) =>
		{
		};

		/// <summary>
		/// ダブルスライドを終了した際のイベント
		/// </summary>
		public event EventDoubleSlideEndDelegate EventDoubleSlideEnd = (InputLayer layer) =>
		{
		};
		#endregion	// Public Member Variable.

		#region Private Member Variable.
		/// <summary>
		/// Touches held by this layer. The gesture iterators read index 0 and index 1 as the first
		/// and second finger.
		/// </summary>
		private List<GameTouchPointInfo>	m_touchList = new List<GameTouchPointInfo>(5);

		private Rect						m_layerRect;

		/// <summary>
		/// The latest array passed to Update, which UpdateTouch reads.
		/// </summary>
		private GameTouchPointInfo[]		m_touchInfos;

		/// <summary>
		/// The running gesture. It stays null when the layer holds no touches or more than two.
		/// </summary>
		private IEnumerator					m_updateIterator;

		/// <summary>
		/// Set before draining so that every gesture loop exits and raises its End event.
		/// </summary>
		private bool						m_isUpdateEnd = false;
		#endregion	// Private Member Variable.

		#region Public Method.
		/// <summary>
		/// Input レイヤーのコンストラクタ
		/// </summary>
		/// <param name="priority">プライオリティ（大きい方が優先）</param>
		/// <param name="layerRect">レイヤーの範囲（スクリーン座標）</param>
		public InputLayer(int priority, Rect layerRect)
		{
			this.Priority = priority;
			m_layerRect = layerRect;
		}

		/// <summary>
		/// 静的コンストラクタ
		/// </summary>
		static InputLayer()
		{
			// Layers start enabled as long as their priority is below 100000.
			ClipPriority = DefaultPriority;
		}

		/// <summary>
		/// プライオリティをリセットする。
		/// </summary>
		public static void ResetClipPriority()
		{
			ClipPriority = DefaultPriority;
		}

		/// <summary>
		/// 入力の更新処理
		/// </summary>
		/// <param name="touchInfo">ドラッグ情報</param>
		public void Update(GameTouchPointInfo[] touchInfo)
		{
			// A disabled layer ends its current gesture at once, so listeners receive End before
			// input stops.
			if (this.Priority >= ClipPriority)
			{
				EndUpdateIterator();
				return;
			}

			// Null input keeps the current state and does not advance the gesture.
			if (null == touchInfo)
			{
				return;
			}

			m_touchInfos = touchInfo;

			int backTouchCount = m_touchList.Count;
			int touchCount = UpdateTouch();

			// A change in touch count, for example from 1 to 2, ends the slide and starts the
			// double-touch iterator in the same call. An unchanged count advances the current
			// iterator by one step.
			if (backTouchCount != touchCount)
			{
				StartUpdateIterator(touchCount);
			}
			else
			{
				if (null != m_updateIterator)
				{
					m_updateIterator.MoveNext();
				}
			}
		}

		/// <summary>
		/// 更新情報を生成する
		/// </summary>
		/// <param name="touchCount"></param>
		private void StartUpdateIterator(int touchCount)
		{
			EndUpdateIterator();

			m_isUpdateEnd = false;

			// A count of 0, or of 3 or more, leaves no iterator, so no events fire until the count
			// becomes 1 or 2.
			switch (touchCount)
			{
				case 1:
					m_updateIterator = UpdateSingleTouch();
					break;
				case 2:
					m_updateIterator = UpdateDoubleTouch();
					break;
			}
		}

		/// <summary>
		/// 更新情報を破棄する
		/// </summary>
		private void EndUpdateIterator()
		{
			if (null != m_updateIterator)
			{
				// The flag lets each loop fall through, and MoveNext runs to completion within
				// this call. The End event is therefore raised before the next gesture's Start.
				m_isUpdateEnd = true;

				while (m_updateIterator.MoveNext());

				m_updateIterator = null;
			}
		}

		/// <summary>
		/// 渡されたインプット領域のタッチ位置がレイヤー内に収まっているかを判定
		/// </summary>
		/// <param name="point">入力地点</param>
		/// <returns>レイヤー内にあるならtrue, 範囲外ならfalse</returns>
		public bool IsHit(Vector2 point)
		{
			return m_layerRect.Contains(point);
		}
		#endregion	// Public Method.

		#region Public Property.
		/// <summary>
		/// プライオリティーを取得する
		/// </summary>
		public int Priority { get; private set; }

		/// <summary>
		/// レイヤーの範囲を取得する
		/// </summary>
		public Rect LayerRect
		{
			get { return m_layerRect; }
		}

		/// <summary>
		/// 作業用使い捨てデータなのでReadOnlyなコレクションを返す
		/// </summary>
		public IList<GameTouchPointInfo> GameTouchPointInfos
		{
			get { return m_touchList.AsReadOnly(); }
		}
		#endregion	// Public Property.

		#region Private Method.
		/// <summary>
		/// インプットを更新する
		/// </summary>
		private int UpdateTouch()
		{
			foreach (var item in m_touchInfos)
			{
				// m_used marks a touch that is already claimed, so a touch taken by a layer
				// updated earlier with the same array is skipped here.
				if (item.m_used)
				{
					continue;
				}

				if (item.IsInput && IsHit(item.m_position))
				{
					item.m_used = true;

					m_touchList.Add(item);
				}
				else
				{
					// Touches that were released or lie outside the rectangle are dropped. Remove
					// does nothing if the touch was never held.
					m_touchList.Remove(item);
				}
			}

			return m_touchList.Count;
		}

		/// <summary>
		/// 更新情報を生成する
		/// </summary>
		private IEnumerator UpdateSingleTouch()
		{
			//-------------------------------
			// スライド開始
			//-------------------------------
			this.EventSlideStart(this);

			// 1フレーム目はスキップ
			yield return 0;

			while (false == m_isUpdateEnd)
			{
				// Move events begin on the second step; the first step only raises Start.
				this.EventSlideMove(this, m_touchList[ 0 ].m_deltaPosition);

				yield return 0;
			}

			//-------------------------------
			// スライド終了
			//-------------------------------
			this.EventSlideEnd(this);

			yield break;
		}

		/// <summary>
		/// 更新情報を生成する
		/// </summary>
		private IEnumerator UpdateDoubleTouch()
		{
			GameTouchPointInfo finger1	= null;
			GameTouchPointInfo finger2	= null;

			while (false == m_isUpdateEnd)
			{
				finger1 = m_touchList[ 0 ];
				finger2 = m_touchList[ 1 ];

				// 移動距離が閾値を超えたのでタッチ処理スタート
				if ( ( finger1.MoveSqrDistance + finger2.MoveSqrDistance ) > 1400.0f )
				{
					break;
				}

				yield return 0;
			}

			// もしかして閾値が超える前に一方が離された？
			if (true == m_isUpdateEnd)
			{
				yield break;
			}


			// ２個の入力の最初の距離を保持
			var startDistance	= Vector2.Distance(finger1.m_startPosition, finger2.m_startPosition);
			
			var nowDistance		= Vector2.Distance(finger1.m_position, finger2.m_position);

			IEnumerator updateIterator = null;

			// ピンチアクション開始
			if (Mathf.Abs(startDistance - nowDistance) > 20.0f)
			{
				updateIterator = UpdateDoubleTouchPinch(nowDistance);
			}

			// ダブルスライド開始
			else
			{
				updateIterator = UpdateDoubleTouchSlide();
			}

			// 戻されたイテレータを呼び出し続ける
			yield return 0;
			// Forwards one step per frame. Once m_isUpdateEnd is set, the inner loop raises its
			// End event and returns false, which ends this iterator too.
			while (updateIterator.MoveNext())
			{
				yield return 0;
			}

			yield break;
		}

		/// <summary>
		/// 更新情報を生成する ピンチアクション時
		/// </summary>
		private IEnumerator UpdateDoubleTouchPinch(float startDistance)
		{
			//-------------------------------
			// Pinch開始
			//-------------------------------
			this.EventPinchStart(this);

			var backDistance = startDistance;

			while (false == m_isUpdateEnd)
			{
				// ２個の入力の最新距離を保持
				var finger1 = m_touchList[ 0 ];
				var finger2 = m_touchList[ 1 ];

				var nowDistance		= Vector2.Distance(finger1.m_position, finger2.m_position);
				// The change since the previous step, positive when the fingers spread apart.
				// Distances of 120 then 125 give +5.
				var moveDistance	= nowDistance - backDistance;

				backDistance = nowDistance;

				this.EventPinchMove(this, moveDistance);

				yield return 0;
			}

			//-------------------------------
			// Pinch終了
			//-------------------------------
			this.EventPinchEnd(this);

			yield break;
		}

		/// <summary>
		/// 更新情報を生成する スライドアクション時
		/// </summary>
		private IEnumerator UpdateDoubleTouchSlide()
		{
			//-------------------------------
			// DoubleSlide開始
			//-------------------------------
			this.EventDoubleSlideStart(this);

			while (false == m_isUpdateEnd)
			{
				var finger1 = m_touchList[ 0 ];
				var finger2 = m_touchList[ 1 ];

				// The average of the two fingers' frame deltas. For example, (10, 0) and (6, 4)
				// give (8, 2).
				var delta = ( finger1.m_deltaPosition + finger2.m_deltaPosition ) / 2;

				this.EventDoubleSlideMove(this, delta );

				yield return 0;
			}

			//-------------------------------
			// DoubleSlide終了
			//-------------------------------
			this.EventDoubleSlideEnd(this);

			yield break;
		}
		#endregion	// Private Method.

		#region Event Delegates.
		/// <summary>
		/// デリゲートの定義
		/// </summary>
		/// <param name="layer"></param>
		public delegate void EventSlideStartDelegate(InputLayer layer);

		public delegate void EventSlideMoveDelegate(InputLayer layer, Vector2 delta);

		public delegate void EventSlideEndDelegate(InputLayer layer);


		public delegate void EventPinchStartDelegate(InputLayer layer);

		public delegate void EventPinchMoveDelegate(InputLayer layer, float delta);

		public delegate void EventPinchEndDelegate(InputLayer layer);


		public delegate void EventDoubleSlideStartDelegate(InputLayer layer);

		public delegate void EventDoubleSlideMoveDelegate(InputLayer layer, Vector2 delta);

		public delegate void EventDoubleSlideEndDelegate(InputLayer layer);


		private delegate void UpdateFunction(GameTouchPointInfo[] touchInfo);
		#endregion	// Event Delegate.
	}
}
