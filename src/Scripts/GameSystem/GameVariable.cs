using System;
using System.Collections.Generic;
using UnityEngine;

using Character;

namespace GameSystem
{
	/// <summary>
	/// ゲームの全体的な要素はここに置く
	/// </summary>
	internal static class GameVariable
	{
		/// <summary> アップデートをしたか様子かどうかのフラグ </summary>
		private static bool	m_isUpdateVersion = false;

		/// <summary>
		/// スポーン状態のハムステーAIリスト
		/// </summary>
		private static List<Character.HamsterAI> m_spawnHamsterAIs = new List<Character.HamsterAI>();

		/// <summary>
		/// タッチ状態のハムステーAIリスト
		/// </summary>
		private static List<Character.HamsterAI> m_touchHamsterAIs = new List<Character.HamsterAI>();

		/// <summary> サーバから受け取ったメンテンナンスページのURL </summary>
		private static string	m_webURL = string.Empty;

		/// <summary> GameControllerを多重クリックした時の対策フラグ </summary>
		private static bool		m_wipeoutFlag = false;

		/// <summary> 規約を表示したか </summary>
		private static bool		m_showedTermsFlag = false;

		/// <summary> 現在流れているBGM </summary>
		private static Sound.EBGMType	m_currentBGM = Sound.EBGMType.None;

		/// <summary>
		/// スポーン状態のハムステーAIリストを取得する
		/// </summary>
		public static List<HamsterAI> SpawnHamsterAIs
		{
			// Returns the live list, not a copy, so any caller adding or removing entries changes
			// the shared state every other user sees.
			get { return m_spawnHamsterAIs; }
		}

		/// <summary>
		/// タッチ状態のハムステーAIリストを取得する
		/// </summary>
		public static List<HamsterAI> TouchHamsterAIs
		{
			// Also the live list; modifying it through this property affects every reader.
			get { return m_touchHamsterAIs; }
		}

		/// <summary> サーバから受け取ったメンテンナンスページのURL </summary>
		public static string WebURL
		{
			get { return m_webURL; }
			set { m_webURL = value; }
		}

		/// <summary>
		/// GameControllerを多重クリックした時の対策フラグを取得する
		/// </summary>
		public static bool WipeoutFlag
		{
			get { return m_wipeoutFlag; }
			set { m_wipeoutFlag = value; }
		}

		/// <summary>
		/// 規約を表示したかを取得する
		/// </summary>
		public static bool ShowedTerms
		{
			get { return m_showedTermsFlag; }
			set { m_showedTermsFlag = value; }
		}

		/// <summary>
		/// 現在流れているBGMを取得する
		/// </summary>
		public static Sound.EBGMType CurrentBGM
		{
			get { return m_currentBGM; }
			set { m_currentBGM = value; }
		}

		/// <summary>
		/// 現在の言語設定を取得する
		/// </summary>
		public static TextTable.ETextType CurrentTextType { get; set; }

		/// <summary>
		/// ViewGame入室最後のタイム
		/// </summary>
		public static ulong GameEnterTotalTime { get; set; }
		
		/// <summary>
		/// ViewGame入室日時
		/// </summary>
		public static DateTime GameEnterDate
		{
			// Holds DateTime.MinValue until it is first assigned.
			get; set;
		}

		/// <summary>
		/// ゲームを続けたときの処理かどうかのフラグを取得する
		/// </summary>
		public static bool IsBackButton
		{
			get; set;
		}
		
		/// <summary>
		/// 滞在時間(秒単位)
		/// </summary>
		public static ulong StateStayTime
		{
			// Unsigned, so subtracting a larger value from it wraps around instead of going
			// negative.
			get;
			set;
		}

		/// <summary>
		/// Stateの訪問時間
		/// </summary>
		public static DateTime StateVisitDate
		{
			get;
			set;
		}

		/// <summary>
		/// バージョンをアップデートしたか様子かどうかのフラグを取得する
		/// </summary>
		public static bool IsUpdateVersion
		{
			set
			{
				// Plain static flag with no side effects; it keeps its value for as long as the
				// static class stays loaded.
				m_isUpdateVersion = value;
			}
			get
			{
				return m_isUpdateVersion;
			}
		}
	}
}
