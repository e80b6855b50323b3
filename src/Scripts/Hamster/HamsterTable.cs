//-----------------------------------------------------------------------------
// Description   : ゲームで使用するHamsterの座標、角度、画像の情報
//-----------------------------------------------------------------------------

using System;
using System.Collections.Generic;

using UnityEngine;
using Vallara;

namespace Hamster
{
	/// <summary>
	/// ゲーム内に使われているHamsterの最大数を記録する
	/// </summary>
	internal class HamsterTable : Singleton< HamsterTable >
	{
		#region Member Variables.

		/// <summary>
		/// Kept in registration order, which is the index order used by GetInformationForListIndex.
		/// </summary>
		private List<HamsterInformation> m_table = new List<HamsterInformation>();

		/// <summary>
		///	デフォルトのモノをゲットする確率。
		///	デフォルトじゃ無いものは同列に(1/(size - 1))
		/// </summary>
		private float m_defaultOdds = 100.0f;

		#endregion	// Member Variables.


		#region Public Property.

		public int TableSize
		{
			get { return m_table.Count; }
		}

		#endregion	// Public Property.


		#region Public Method.

		/// <summary>
		/// コンストラクタ
		/// ハムスターの情報を登録する
		/// </summary>
		private HamsterTable()
		{
			m_defaultOdds = 90.0f;

			// ID 1 is the only entry flagged as default. The others share equal weights of 10.
			AddInformation(new HamsterInformation(1, "Default", "HamsterAtlas", 100.0f, true));
			AddInformation(new HamsterInformation(2, "Apricot", "apricotAtlas", 10.0f, false));
			AddInformation(new HamsterInformation(3, "Black", "blackAtlas", 10.0f, false));
			AddInformation(new HamsterInformation(4, "Blue", "blueAtlas", 10.0f, false));
			AddInformation(new HamsterInformation(5, "Euro", "euroAtlas", 10.0f, false));
			AddInformation(new HamsterInformation(6, "Panda", "pandaAtlas", 10.0f, false));
			AddInformation(new HamsterInformation(7, "Pearl", "pearlAtlas", 10.0f, false));
			AddInformation(new HamsterInformation(8, "Robo", "roboAtlas", 10.0f, false));
		}

		/// <summary>
		/// 初期化データをセットする
		/// </summary>
		/// <param name="i_info"></param>
		public void LoadAssetFile(TextAsset i_asset)
		{
			// まだ必要ないので保留。
			return;
		}

		/// <summary>
		/// ハムスターの情報を保持する
		/// </summary>
		/// <param name="i_info"></param>
		public void AddInformation(HamsterInformation i_info)
		{
			// Only duplicate names are asserted; duplicate IDs are not checked.
			Vallara.VallaraDebug.NullAssert(i_info,
				"Not set i_info!");

			// 追加を試みた時点での重複コードチェック
			HamsterInformation info = m_table.Find((HamsterInformation data) =>
			{
				return data.Name == i_info.Name;
			});
			Vallara.VallaraDebug.Assert(info == null,
				"Already " + typeof(HamsterInformation) + "! Name=" + i_info.Name);

			m_table.Add(i_info);
		}

		public List<HamsterInformation> GetHamsterTable()
		{
			// Returns a new list, so callers can change the order or contents without touching the
			// table. The entries themselves are the same objects.
			return new List<HamsterInformation>(m_table);
		}

		/// <summary>
		/// デフォルトで設定されているモノのハムスターの情報を取得する
		/// </summary>
		/// <param name="i_name"></param>
		/// <returns></returns>
		public HamsterInformation GetInformation(string i_name)
		{
			// Find returns the first entry with the name, or null if there is none.
			HamsterInformation info = m_table.Find((HamsterInformation data) =>
			{
				return data.Name == i_name;
			});
			
			Vallara.VallaraDebug.Assert(info != null,
				"Not found " + typeof(HamsterInformation) + "! name=" + i_name);

			return info;
		}

		/// <summary>
		/// IDを使用してハムスターの情報を取得する
		/// IDに当たるものが無ければ null がかえってきたりするので注意
		/// </summary>
		/// <param name="i_id"></param>
		/// <returns></returns>
		public HamsterInformation GetInformationForID(int i_id)
		{
			HamsterInformation info = m_table.Find((HamsterInformation data) =>
			{
				return data.ID == i_id;
			});
			
			return info;
		}

		/// <summary>
		/// 指定されたインデックス番号のHamsterInformationを取得する
		/// </summary>
		/// <param name="i_index"></param>
		/// <returns></returns>
		public HamsterInformation GetInformationForListIndex(int i_index)
		{
			// Only the upper bound is asserted; a negative index throws from the List indexer.
			Vallara.VallaraDebug.Assert(i_index < TableSize,
				"Invalid index! index=" + i_index + ", size=" + TableSize);
			return m_table[i_index];
		}

		/// <summary>
		/// デフォルトで指定されているモノのハムスター情報を取得する
		/// </summary>
		/// <returns></returns>
		public string GetDefaultName()
		{
			// The first entry with DefaultFlag set is used. If there is none, a warning is logged
			// and an empty name is returned.
			HamsterInformation info = m_table.Find((HamsterInformation data) =>
			{
				return data.DefaultFlag;
			});
			
			Vallara.VallaraDebug.WarningLog(info != null,
				"Not found default" + typeof(HamsterInformation) + "!");

			return info != null ? info.Name : string.Empty;
		}

		/// <summary>
		/// 抽選でハムスターの情報を取得する
		/// </summary>
		/// <returns></returns>
		public string GetRandomName()
		{
			// An empty table returns an empty name instead of drawing.
			if(m_table.Count == 0)
			{
				Vallara.VallaraDebug.WarningLog("Empty hamster table!");
				return string.Empty;
			}
			// Both ends are inclusive, so a draw of 0 to 90 takes the default, about 90 percent of
			// the time.
			float random = UnityEngine.Random.Range(0, 100.0f);
			if(random <= m_defaultOdds)
			{
				return GetDefaultName();
			}

			// With the registered table this sums to 7 × 10 = 70.
			float sumOdds = 0.0f;
			m_table.ForEach((HamsterInformation info) =>
            {
	            if(info.DefaultFlag == false)
				{
					sumOdds += info.Odds;
				}
			});
			
			// For example, a draw of 25 goes 15 after Apricot, 5 after Black, and -5 after Blue,
			// so Blue is returned. Each non-default entry therefore gets a share in proportion to
			// its weight of the remaining draws.
			float value = UnityEngine.Random.Range(0, sumOdds);
			foreach(var info in m_table){
				if(info.DefaultFlag){
					continue;
				}

				value -= info.Odds;
				if(value <= 0)
				{
					return info.Name;
				}
			}


			// Reached when the table holds no non-default entry with positive weight, in which
			// case the default name is returned.
			Vallara.VallaraDebug.WarningLog("Not found " + typeof(HamsterInformation) + "!");
			return GetDefaultName();
		}

		#endregion	// Public Method.
	}
}
