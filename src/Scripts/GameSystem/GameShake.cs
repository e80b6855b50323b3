//-----------------------------------------------------------------------------
// Description   : 振動処理  スマートフォンと、エディター上での処理が違うので
//                 プラットフォームが、スマートフォンかどうかを確認してから
//                 振動量のチェックを始める
//-----------------------------------------------------------------------------

using UnityEngine;

using System.Collections;
using System.Collections.Generic;

namespace GameSystem
{
	//-----------------------------------------------------------------------------
	// @brief : 振動管理クラス
	//-----------------------------------------------------------------------------
    internal class GameShake : Vallara.Singleton<GameShake>
    {
		#region Const Member Variables.

		/// <summary> 振動判定に使用する閾値 </summary>
		private const float SHAKE_THRESHOLD = 1.0f;

		/// <summary> 振動計測を行うサイズ </summary>
		private const int HISTORY_SIZE = 10;

		/// <summary> 振動判定に使用する閾値の回数 </summary>
		private const int SHAKING_COUNT = 5;

		#endregion	// Const Member Variables.



		#region Member Variables.
		
		/// <summary> 現在の振動量 </summary>
		private float m_currentShakePower;

		/// <summary> スマートフォンのプラットフォームであるかどうかのフラグ </summary>
		private bool m_isSmartphonePlatformFlag;

		/// <summary> 振動計測を行うキュー </summary>
		private Queue<bool> m_shakeHistory = new Queue<bool>();

		#endregion	// Member Variables.



		#region Public Property.
		
		/// <summary>
		/// 振動しているかどうかを取得する
		/// </summary>
		public static bool IsShaking
		{
			// Counts how many of the recorded frames exceeded the threshold, over at most the last
			// ten Update calls. Five or more means shaking, so at least five Update calls must
			// have run before this can return true.
			get
			{
				// ShakeEnable is read before Instance is touched, so while it is false this
				// returns false without creating the singleton. The history is kept rather than
				// cleared, so its old entries count again once shaking is re-enabled.
				if (!ShakeEnable)
				{
					return false;
				}

				var shakingCount = 0;
				foreach (var isShaking in Vallara.Singleton< GameShake >.Instance.m_shakeHistory)
				{
					if (isShaking)
					{
						++shakingCount;
					}
				}

				return shakingCount >= SHAKING_COUNT;
			}
		}

		/// <summary>
		/// 振動量を取得する
		/// </summary>
		public static float CurrentShakePower
		{
			// Holds the value from the last Update call and stays frozen while ShakeEnable is
			// false.
			get { return Vallara.Singleton< GameShake >.Instance.m_currentShakePower; }
		}

		/// <summary> 振動管理を行うかどうか </summary>
		public static bool ShakeEnable
		{
			// Starts false as a static default and is set to true by the private constructor, so
			// it reads true only after the singleton instance exists.
			get;
			set;
		}

		/// <summary> スマートフォンのプラットフォームであるかどうかのフラグを取得する </summary>
		private bool IsSmartphonePlatform
		{
			get { return m_isSmartphonePlatformFlag; }
		}
		#endregion	// Public Property.
		
		

		#region Public Method.
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		private GameShake()
		{
			// スマートフォンのプラットフォームでの実行かどうかの確認方法を調べる
			if (RuntimePlatform.IPhonePlayer == Application.platform ||
				RuntimePlatform.Android == Application.platform)
			{
				// Decided once at construction. Only iPhone and Android players read the
				// accelerometer; every other platform, including the editor, uses the middle mouse
				// button.
				m_isSmartphonePlatformFlag = true;
			}
			else
			{
				m_isSmartphonePlatformFlag = false;
			}

			ShakeEnable = true;
		}

		/// <summary>
		/// 更新
		/// </summary>
		public void Update()
		{
			// Each enabled call adds exactly one history entry, so the ten-entry window covers the
			// last ten calls. Nothing is recorded while disabled.
			if (!ShakeEnable)
			{
				return;
			}

			UpdateAcceleration();
			UpdateHistory();
		}
		
		#endregion	// Public Method.
		
		
		
		#region Private Method.

		/// <summary>
		/// 加速度から振動量を計算する
		/// </summary>
		private void UpdateAcceleration()
		{
			// Vector3.forward has squared length 1, so with no input the power comes out as 0.
			var acceleration = Vector3.forward;

			// スマートフォンの加速度センサーから振動量を取得
			if (true == IsSmartphonePlatform)
			{
				acceleration = Input.acceleration;
			}
			else
			{
				// エディター上でシェイクを調べられるように、中クリックの移動量で測る
				if (true == Input.GetMouseButton( 2 ))
				{
					// A delta of (20, 0) becomes (2, 0), with squared length 4 and power 3, which
					// is over the threshold. Holding the button without moving gives length 0 and
					// power exactly 1, which is not over it.
					acceleration = GameInput.TouchPoints[ 2 ].m_deltaPosition / 10;
				}
			}

			// 現在の振動量を単位ベクトルの長さと比較して、絶対値を取る
			m_currentShakePower = Mathf.Abs( acceleration.sqrMagnitude - 1.0f );
		}

		/// <summary>
		/// 葉歴情報を更新する
		/// </summary>
		private void UpdateHistory()
		{
			var	isShaking = false;

			// 振動していると判定して、葉歴に追加
			if (SHAKE_THRESHOLD < CurrentShakePower)
			{
				isShaking = true;
			}

			m_shakeHistory.Enqueue(isShaking);

			// 葉歴の許容量を超えたら、古いものを削除
			if (HISTORY_SIZE < m_shakeHistory.Count)
			{
				m_shakeHistory.Dequeue();
			}
		}
		#endregion	// Private Method.
	}
}
