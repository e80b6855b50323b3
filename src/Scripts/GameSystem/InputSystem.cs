/*
 * Polls keyboard, mouse and touch input once per frame into bitmask snapshots with held, pressed
 * and released bits. GameInput.Update first fills raw "direct" snapshots, reading touches on iOS
 * and Android and mouse buttons elsewhere. It then copies them into filtered snapshots unless a
 * release flag blanks them or the overwrite flag freezes them. Finally it hands the filtered touch
 * points to each registered InputLayer in priority order. Press and release are edges against the
 * previous call, so Update must run exactly once per frame before anything reads input.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameSystem
{
	/// <summary>
	/// Key snapshot: m_status has one bit per held key, m_press the bits that turned on since the
	/// last poll, and m_release those that turned off.
	/// </summary>
	public class GameKeyInfo
	{
		/// <summary>
		/// Two independent release bits; either one set makes Update zero the filtered values, so
		/// each must be cleared by its own Off call before input flows again.
		/// </summary>
		public const int FLAG_RELEASE_SYS  =    0x0001;
		public const int FLAG_RELEASE_PRO  =    0x0002;
		public const int FLAG_RELEASE      =    0x0001|0x0002;
		/// <summary>
		/// When set, Update leaves the filtered values exactly as they last were, and this check
		/// wins over the release bits.
		/// </summary>
		public const int FLAG_OVERWRITE    =    0x0100;
		public int	m_flag;
		public long m_status;
		public long m_press;
		public long m_release;
	}
	
	/// <summary>
	/// Per-slot state for one touch or mouse button; m_id equals IdInvalidValue while the slot
	/// holds no input.
	/// </summary>
	public class GameTouchPointInfo
	{
		public const int IdInvalidValue = -100;
		
		public bool m_used;
		public Vector2 m_startPosition;
		public Vector2 m_prevPosition;
		public Vector2 m_position;
		public Vector2 m_deltaPosition;
		public Vector2 m_calcDeltaPosition;
		public TouchPhase m_phase;
	    public Vector2 m_deltaPositionNative;
	    public int m_stationaryCount;

		public int m_id = GameTouchPointInfo.IdInvalidValue;
		public bool IsInput { 
			get { return m_id != GameTouchPointInfo.IdInvalidValue; }
			// Any assigned value, true or false, resets m_id to IdInvalidValue, so assigning this
			// only ever empties the slot.
			set { m_id = GameTouchPointInfo.IdInvalidValue; } 
		}
		/// <summary>
		/// Start (0,0) and position (3,4) give 5; MoveSqrDistance gives 25 without the square root.
		/// </summary>
		public float MoveDistance {
			get{ 
				return (m_startPosition - m_position).magnitude;
			} 
		}
		public float MoveSqrDistance {
			get{ 
				return (m_startPosition - m_position).sqrMagnitude;
			} 
		}
	}
	
	/// <summary>
	/// Touch counterpart of GameKeyInfo. Status bits are per slot index on devices and per mouse
	/// GameKey value on desktop. The constructor fills every slot, so readers never meet a null
	/// entry.
	/// </summary>
	public class GameTouchInfo
	{
		public const int POINTINFO_MAX  =  3;
		public const int FLAG_RELEASE_SYS  =    0x0001;
		public const int FLAG_RELEASE_PRO  =    0x0002;
		public const int FLAG_RELEASE      =    0x0001|0x0002;
		public const int FLAG_OVERWRITE    =    0x0100;
		public int	m_flag;
		public int  m_pointCount;
		public long m_status;
		public long m_press;
		public long m_release;
		public GameTouchPointInfo[] m_pointInfo = new GameTouchPointInfo[POINTINFO_MAX];
		
		public GameTouchInfo()
		{
			for (int ii = 0; ii < POINTINFO_MAX; ++ii) {
				m_pointInfo[ii] = new GameTouchPointInfo();
			}
		}
	}

	public static class GameInput
	{
		/// <summary>
		/// Direct infos hold the raw device state of this frame; the plain ones are the filtered
		/// copies returned by KeyStatus, TouchPoints and the like.
		/// </summary>
		private static GameKeyInfo s_KeyInfoDirect = new GameKeyInfo();
		private static GameKeyInfo s_KeyInfo = new GameKeyInfo();
		private static GameTouchInfo s_TouchInfoDirect= new GameTouchInfo();
		private static GameTouchInfo s_TouchInfo= new GameTouchInfo();
		private static List<InputLayer> s_InputLayer = new List<InputLayer>();
		/// <summary>
		/// Mouse buttons are treated as touch points; GetMouseInfo uses the GameKey value both as
		/// status bit and as m_pointInfo slot index.
		/// </summary>
		private static Dictionary<KeyCode, GameKey> s_mouseMap = new Dictionary<KeyCode, GameKey>()
		{
			{KeyCode.Mouse0, GameKey.TOUCH_1},
			{KeyCode.Mouse1, GameKey.TOUCH_2},
			{KeyCode.Mouse2, GameKey.TOUCH_3},
		};
		private static Dictionary<KeyCode, GameKey> s_keyMap = new Dictionary<KeyCode, GameKey>()
		{
			{KeyCode.UpArrow, GameKey.UP},
			{KeyCode.DownArrow, GameKey.DOWN},
			{KeyCode.LeftArrow, GameKey.LEFT},
			{KeyCode.RightArrow, GameKey.RIGHT},
			{KeyCode.Keypad0, GameKey.NO_0},
			{KeyCode.Keypad1, GameKey.NO_1},
			{KeyCode.Keypad2, GameKey.NO_2},
			{KeyCode.Keypad3, GameKey.NO_3},
			{KeyCode.Keypad4, GameKey.NO_4},
			{KeyCode.Keypad5, GameKey.NO_5},
			{KeyCode.Keypad6, GameKey.NO_6},
			{KeyCode.Keypad7, GameKey.NO_7},
			{KeyCode.Keypad8, GameKey.NO_8},
			{KeyCode.Keypad9, GameKey.NO_9},
			{KeyCode.Insert, GameKey.INSERT},
			{KeyCode.Delete, GameKey.DELETE},
			{KeyCode.Home, GameKey.HOME},
			{KeyCode.End, GameKey.END},
			{KeyCode.PageUp, GameKey.PAGE_UP},
			{KeyCode.PageDown, GameKey.PAGE_DOWN},
			{KeyCode.F1, GameKey.F1},
			{KeyCode.F2, GameKey.F2},
			{KeyCode.F3, GameKey.F3},
			{KeyCode.F4, GameKey.F4},
			{KeyCode.F5, GameKey.F5},
			{KeyCode.F6, GameKey.F6},
			{KeyCode.F7, GameKey.F7},
			{KeyCode.F8, GameKey.F8},
			{KeyCode.F9, GameKey.F9},
			{KeyCode.F10, GameKey.F10},
			{KeyCode.F11, GameKey.F11},
			{KeyCode.F12, GameKey.F12},
			{KeyCode.Escape, GameKey.ESCAPE},
		};
		
		public static long KeyDirectStatus
		{
			get { return s_KeyInfoDirect.m_status; }
		}
		public static long KeyDirectPress
		{
			get { return s_KeyInfoDirect.m_press; }
		}
		public static long KeyDirectRelease
		{
			get { return s_KeyInfoDirect.m_release; }
		}
		
		public static long	TouchDirectStatus
		{
			get { return s_TouchInfoDirect.m_status; }
		}
		public static long	TouchDirectPress
		{
			get { return s_TouchInfoDirect.m_press; }
		}
		public static long	TouchDirectRelease
		{
			get { return s_TouchInfoDirect.m_release; }
		}
		public static int TouchDirectCountPoint
		{
			get { return s_TouchInfoDirect.m_pointCount; }
		}
		public static GameTouchPointInfo[]	TouchDirectPoints
		{
			get { return s_TouchInfoDirect.m_pointInfo; }
		}

		public static long KeyStatus
		{
			get { return s_KeyInfo.m_status; }
		}
		public static long KeyPress
		{
			get { return s_KeyInfo.m_press; }
		}
		public static long KeyRelease
		{
			get { return s_KeyInfo.m_release; }
		}

		public static long	TouchStatus
		{
			get { return s_TouchInfo.m_status; }
		}
		public static long	TouchPress
		{
			get { return s_TouchInfo.m_press; }
		}
		public static long	TouchRelease
		{
			get { return s_TouchInfo.m_release; }
		}
		public static int TouchCountPoint
		{
			get { return s_TouchInfo.m_pointCount; }
		}
		public static GameTouchPointInfo[]	TouchPoints
		{
			get { return s_TouchInfo.m_pointInfo; }
		}

		/// <summary>
		/// Searches the filtered slots by id, which is a finger id on devices and a negative button
		/// id on desktop; returns null when no slot matches, and passing IdInvalidValue matches an
		/// empty slot.
		/// </summary>
		public static GameTouchPointInfo GetTouchPoint(int id)
		{
			for (int index = 0; index < GameTouchInfo.POINTINFO_MAX; ++index)
			{
				if (s_TouchInfo.m_pointInfo[index].m_id == id)
				{
					return s_TouchInfo.m_pointInfo[index];
				}
			}
			return null;
		}
		public static void KeyReleaseOn()
		{
			s_KeyInfo.m_flag |= GameKeyInfo.FLAG_RELEASE_PRO;
		}
		public static void KeyReleaseOff()
		{
			s_KeyInfo.m_flag &= ~GameKeyInfo.FLAG_RELEASE_PRO;
		}
		public static void KeyReleaseOnSystem()
		{
			s_KeyInfo.m_flag |= GameKeyInfo.FLAG_RELEASE_SYS;
		}
		public static void KeyReleaseOffSystem()
		{
			s_KeyInfo.m_flag &= ~GameKeyInfo.FLAG_RELEASE_SYS;
		}

		/// <summary>
		/// Touch variants use GameKeyInfo's constants, which have the same values as
		/// GameTouchInfo's.
		/// </summary>
		public static void TouchReleaseOn()
		{
			s_TouchInfo.m_flag |= GameKeyInfo.FLAG_RELEASE_PRO;
		}
		public static void TouchReleaseOff()
		{
			s_TouchInfo.m_flag &= ~GameKeyInfo.FLAG_RELEASE_PRO;
		}
		public static void TouchReleaseOnSystem()
		{
			s_TouchInfo.m_flag |= GameKeyInfo.FLAG_RELEASE_SYS;
		}
		public static void TouchReleaseOffSystem()
		{
			s_TouchInfo.m_flag &= ~GameKeyInfo.FLAG_RELEASE_SYS;
		}

		public static void Initial()
		{
		
		}


		/// <summary>
		/// Calling this twice in one frame would report press and release only on the first call,
		/// because the second sees an unchanged status.
		/// </summary>
		public static void Update()
		{
			GetKeyInfo(s_KeyInfoDirect);
			if (Application.platform == RuntimePlatform.IPhonePlayer ||
			    Application.platform == RuntimePlatform.Android)
			{
				GetTouchInfo(s_TouchInfoDirect);
			}
			else
			{
				GetMouseInfo(s_TouchInfoDirect);
			}

			if ((s_KeyInfo.m_flag & GameKeyInfo.FLAG_OVERWRITE) != 0)
			{
				//Nothing To Do
			}
			else if ((s_KeyInfo.m_flag & GameKeyInfo.FLAG_RELEASE) != 0)
			{
				s_KeyInfo.m_status  = 0;
				s_KeyInfo.m_press   = 0;
				s_KeyInfo.m_release = 0;
			}
			else
			{
				s_KeyInfo.m_status  = s_KeyInfoDirect.m_status;
				s_KeyInfo.m_press   = s_KeyInfoDirect.m_press;
				s_KeyInfo.m_release = s_KeyInfoDirect.m_release;
			}

			if ((s_TouchInfo.m_flag & GameTouchInfo.FLAG_OVERWRITE) != 0)
			{
				//Nothing To Do
			}
			else if ((s_TouchInfo.m_flag & GameTouchInfo.FLAG_RELEASE) != 0)
			{
				// Only the bitmasks are zeroed; m_pointCount and m_pointInfo keep their previous
				// contents.
				s_TouchInfo.m_status  = 0;
				s_TouchInfo.m_press   = 0;
				s_TouchInfo.m_release = 0;

			}
			else
			{
				s_TouchInfo.m_pointCount = s_TouchInfoDirect.m_pointCount;
				s_TouchInfo.m_status  = s_TouchInfoDirect.m_status;
				s_TouchInfo.m_press   = s_TouchInfoDirect.m_press;
				s_TouchInfo.m_release = s_TouchInfoDirect.m_release;
				for (int ii = 0; ii < GameTouchInfo.POINTINFO_MAX; ++ii)
				{
					// Copies references, not values, so afterwards both infos share the same point
					// objects. Later writes by GetTouchInfo or GetMouseInfo then show through
					// TouchPoints even while touch is released.
					s_TouchInfo.m_pointInfo[ii] = s_TouchInfoDirect.m_pointInfo[ii];
				}
			}

			// Layers are visited lowest Priority first, as AddInputLayer keeps the list sorted.
			foreach (InputLayer layer in s_InputLayer)
			{
				layer.Update(s_TouchInfo.m_pointInfo);
			}
		}

		public static InputLayer AddInputLayer(int priority, Rect layerRect)
		{
			var layer = new InputLayer(priority, layerRect);
			s_InputLayer.Add(layer);
			// Re-sorted on every add so the list stays ordered by ascending Priority; the returned
			// layer is the handle to pass to RemoveInputLayer.
			s_InputLayer.Sort((x, y) => x.Priority - y.Priority);
			return layer;
		}

		public static void RemoveInputLayer(InputLayer layer)
		{
			s_InputLayer.Remove(layer);
		}
		
		public static void RemoveAllInputLayer()
		{
			s_InputLayer.Clear();
		}

		private static void GetKeyInfo(GameKeyInfo keyinfo)
		{
			long status = 0;

			foreach (var key in s_keyMap)
			{
				// Each held mapped key sets the bit numbered by its GameKey value masked to 0..63.
				if (Input.GetKey(key.Key))
					status |= (1L << ((int)key.Value & 0x3F));
			}
			// With old status 0b011 and new 0b110, press becomes 0b100 and release 0b001.
			keyinfo.m_press   = status & ~keyinfo.m_status;
			keyinfo.m_release = ~status & keyinfo.m_status;
			keyinfo.m_status  = status;
		}

		/// <summary>
		/// All mouse buttons share the cursor position; the status bits follow the same edge rule
		/// as GetKeyInfo.
		/// </summary>
		private static void GetMouseInfo(GameTouchInfo touchinfo)
		{
			var mousePosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			TouchPhase phase = TouchPhase.Stationary;
			touchinfo.m_pointCount = 0;
			long status = 0;

			foreach (var key in s_mouseMap)
			{
				if (Input.GetKey(key.Key))
					status |= (1L << ((int)key.Value & 0x3F));
			}
			touchinfo.m_press   = status & ~touchinfo.m_status;
			touchinfo.m_release = (~status) & touchinfo.m_status;
			touchinfo.m_status  = status;

			foreach (var key in s_mouseMap)
			{
				status = 1L << (int)key.Value;
				int index = (int) key.Value;
				bool dirty = false;
				phase = TouchPhase.Stationary;
				// A fresh press sets m_prevPosition to the cursor, so the first delta is zero. A
				// held button reports Moved even when the cursor is still, and a button released
				// this frame reports Ended once before its slot is cleared.
				if ((touchinfo.m_press & status) != 0)
				{
					touchinfo.m_pointInfo[index].m_prevPosition = mousePosition;
					phase = TouchPhase.Began;
					dirty = true;
				}
				else if ((touchinfo.m_release & status) != 0)
				{
					phase = TouchPhase.Ended;
					dirty = true;
				}
				else if ((touchinfo.m_status & status) != 0)
				{
					phase = TouchPhase.Moved;
					dirty = true;
				}

				if (dirty)
				{
					if (phase == TouchPhase.Began)
					{
						touchinfo.m_pointInfo[index].m_startPosition = mousePosition;
					}
					touchinfo.m_pointInfo[index].m_position      = mousePosition;
					touchinfo.m_pointInfo[index].m_deltaPosition =
						mousePosition - touchinfo.m_pointInfo[index].m_prevPosition;
				    touchinfo.m_pointInfo[index].m_deltaPositionNative = mousePosition - touchinfo.m_pointInfo[index].m_prevPosition;
					touchinfo.m_pointInfo[index].m_calcDeltaPosition =
						touchinfo.m_pointInfo[index].m_deltaPosition;
					touchinfo.m_pointInfo[index].m_phase         = phase;
					touchinfo.m_pointInfo[index].m_prevPosition  = mousePosition;
					// Mouse ids are negative so they stay apart from finger ids: value 0 gives -1,
					// value 2 gives -3.
					touchinfo.m_pointInfo[index].m_id            = -(((int)key.Value)+1);
					++touchinfo.m_pointCount;
				}
				else
				{
					touchinfo.m_pointInfo[index].m_used          = false;
					touchinfo.m_pointInfo[index].m_startPosition = Vector2.zero;
					touchinfo.m_pointInfo[index].m_prevPosition  = Vector2.zero;
					touchinfo.m_pointInfo[index].m_position      = Vector2.zero;
					touchinfo.m_pointInfo[index].m_deltaPosition = Vector2.zero;
					touchinfo.m_pointInfo[index].m_deltaPositionNative = Vector2.zero;
					touchinfo.m_pointInfo[index].m_calcDeltaPosition = Vector2.zero;
					touchinfo.m_pointInfo[index].m_phase         = TouchPhase.Stationary;
					touchinfo.m_pointInfo[index].IsInput         = false;
				}
			}
		}
		
		/// <summary>
		/// Fills at most POINTINFO_MAX slots from Input.touches by array position, so slot and
		/// status bit follow the touch's index, not its fingerId.
		/// </summary>
		private static void GetTouchInfo(GameTouchInfo touchinfo)
		{
			touchinfo.m_pointCount = Mathf.Min(Input.touchCount,GameTouchInfo.POINTINFO_MAX);
			long releaseStatus;
			long status = 0;
			for (int index = 0; index < GameTouchInfo.POINTINFO_MAX; ++index)
			{
				releaseStatus = 1L << index;
				if (index < touchinfo.m_pointCount)
				{
					bool dirty = false;
					Touch touch = Input.touches[index];
					Vector2 position = touch.position;
					// Began still falls into the final else below, so a new touch ends the frame
					// with m_stationaryCount 1 and a zero delta, since prev and position are
					// equal.
					if (touch.phase == TouchPhase.Began)
					{
						touchinfo.m_pointInfo[index].m_stationaryCount = 0;
						touchinfo.m_pointInfo[index].m_prevPosition = position;
						touchinfo.m_pointInfo[index].m_startPosition = position;
						status |= releaseStatus;
					}
					if (touch.phase == TouchPhase.Moved)
					{
						touchinfo.m_pointInfo[index].m_stationaryCount = 0;
						touchinfo.m_pointInfo[index].m_deltaPositionNative = position - touchinfo.m_pointInfo[index].m_position;
						status |= releaseStatus;
					} else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
						++touchinfo.m_pointInfo[index].m_stationaryCount;
						dirty = true;
					} else {
						++touchinfo.m_pointInfo[index].m_stationaryCount;
						status |= releaseStatus;
						touchinfo.m_pointInfo[index].m_deltaPosition = Vector2.zero;
					}
					touchinfo.m_pointInfo[index].m_position      = position;
					touchinfo.m_pointInfo[index].m_deltaPosition =
						position - touchinfo.m_pointInfo[index].m_prevPosition;
					// m_calcDeltaPosition takes the raw position-minus-previous delta before the
					// ending-frame adjustment below.
					touchinfo.m_pointInfo[index].m_calcDeltaPosition =
						touchinfo.m_pointInfo[index].m_deltaPosition;
					touchinfo.m_pointInfo[index].m_phase         = touch.phase;
					touchinfo.m_pointInfo[index].m_prevPosition  = position;
					touchinfo.m_pointInfo[index].m_id            = touch.fingerId;
					if (dirty)
					{
						// On the ending frame the delta becomes the last Moved frame's native
						// delta unless the finger rested. A Moved frame, three Stationary frames,
						// then Ended reach count 4 and zero it, while two Stationary frames reach
						// only 3 and keep the motion.
						if (touchinfo.m_pointInfo[index].m_stationaryCount >= 4)
						{
							touchinfo.m_pointInfo[index].m_deltaPosition = Vector2.zero;
						}
						else
						{
							touchinfo.m_pointInfo[index].m_deltaPosition = touchinfo.m_pointInfo[index].m_deltaPositionNative;
						}
					}
				}
				else
				{
					touchinfo.m_pointInfo[index].m_used          = false;
					touchinfo.m_pointInfo[index].m_startPosition = Vector2.zero;
					touchinfo.m_pointInfo[index].m_prevPosition  = Vector2.zero;
					touchinfo.m_pointInfo[index].m_position      = Vector2.zero;
					touchinfo.m_pointInfo[index].m_deltaPosition = Vector2.zero;
					touchinfo.m_pointInfo[index].m_calcDeltaPosition = Vector2.zero;
					touchinfo.m_pointInfo[index].m_phase         = TouchPhase.Stationary;
				    touchinfo.m_pointInfo[index].m_deltaPositionNative = Vector2.zero;
					touchinfo.m_pointInfo[index].IsInput         = false;
				}
			}
			
			// Reset slots contribute no bit, so a touch that vanishes from Input.touches without
			// an Ended phase still produces a release edge.
			touchinfo.m_press   = status & ~touchinfo.m_status;
			touchinfo.m_release = (~status) & touchinfo.m_status;
			touchinfo.m_status  = status;
		}
		
		
		public static Vector2 GetTouchPosition()
		{
			// Returns the first slot's filtered position, which is zero when that slot was reset
			// for lack of input.
			return TouchPoints.Length > 0 ? TouchPoints[0].m_position : Vector2.zero;
		}
		
		public static bool IsScreenTouch()
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer ||
			    Application.platform == RuntimePlatform.Android)
			{
				// On devices exactly one touch must be present. On desktop the left button must
				// also be held, so a right-button drag or the release frame of a click does not
				// count.
				return TouchCountPoint == 1;
			}
			return TouchCountPoint == 1 && Input.GetMouseButton(0);
		}
	}
}
