/*
 * Tracks, per mandragora ID, how many have been harvested and a pending add total that grows with
 * each harvest's AddCount. Initialize must run first with the full ID list, because it seeds both
 * the in-memory map and the save dictionary with zero counts. ApplySaveData writes only the counts
 * back. LoadCropStorage restores those counts and rebuilds each pending total by drawing AddCount
 * once per stored crop. ComputeReserveAddCount sums every pending total plus an extra count read
 * from save, while FindMostRare, GetStorage and GetHistory look only at entries with a positive
 * count.
 */
using UnityEngine;
using System.Collections.Generic;
using Vallara;
using GameSystem;
using SaveSystem;
using Debug = UnityEngine.Debug;

namespace Mandragora
{
	/// <summary>
	/// マンドラゴラ収穫格納庫.
	/// </summary>
	internal class CropStorage : Singleton<CropStorage>
	{
		/// <summary>
		/// Per-ID entry. GetStorage hands these same objects to callers, so any change a caller
		/// makes lands in the storage itself.
		/// </summary>
		public class CropInformation
		{
			public CropInformation( int i_id )
			{
				MandragoraID		= i_id;
				CropCount			= 0;
				ReserveAddCount		= 0;
			}

			public int MandragoraID{private set; get;}

			public int CropCount{set; get;}

			public ulong ReserveAddCount{set; get;}

			public void Reset()
			{
				CropCount			= 0;
				ReserveAddCount		= 0;
			}
		}

		//===============================

		public void Initialize( List<int> i_mandragoraIDList )
		{
			VallaraDebug.NullAssert(i_mandragoraIDList, "Not set i_mandragoraIDList!");
			// Both collections are cleared before being refilled, since Dictionary.Add throws on
			// an existing key; a repeated ID in the list throws for the same reason.
			m_cropList.Clear();
			Singleton<SaveVariable>.Instance.CropMandragoraStorage.Clear();
			foreach( var cur in i_mandragoraIDList )
			{
				m_cropList.Add(cur, new CropInformation(cur));
				Singleton<SaveVariable>.Instance.CropMandragoraStorage.Add(cur, 0);
			}
		}
	
		public void ApplySaveData()
		{
			Singleton<SaveVariable>.Instance.CropMandragoraStorage.Clear();
			foreach( var cur in m_cropList )
			{
				// Only CropCount reaches the save data; ReserveAddCount is not stored and is
				// rebuilt in LoadCropStorage.
				Singleton<SaveVariable>.Instance.CropMandragoraStorage.Add(cur.Key, cur.Value.CropCount);
			}
		}

		public void LoadCropStorage()
		{
			var dataList = Singleton<SaveVariable>.Instance.CropMandragoraStorage;
			foreach( var cur in dataList )
			{
				int id		= cur.Key;
				int count	= cur.Value;
				// Every saved key must be an ID that was passed to Initialize, since m_cropList is
				// indexed directly below.
				VallaraDebug.Assert(m_cropList.ContainsKey(id), "Invalid crop key! key=" + id);
				m_cropList[id].Reset();
				m_cropList[id].CropCount = count;
				if( count > 0 )
				{
					MandragoraInformation mandraInfo = Singleton<MandragoraTable>.Instance.GetInfo(id);
					VallaraDebug.NullAssert(mandraInfo, "Not found MandragoraInformation! id=" + id);
					ulong addSum = 0;
					// Each stored crop draws AddCount again, so when the entry has a min/max range
					// the rebuilt total can differ from the one before saving; with a fixed
					// AddCount of 5, a count of 3 gives 15.
					for( int i=0; i<count; ++i )
					{
						addSum += mandraInfo.AddCount;
					}
					m_cropList[id].ReserveAddCount = addSum;
				}
			}
			m_extraCount = Singleton<SaveVariable>.Instance.m_cropMandragoraAddHamsterCount_Ver1_0;
		}

		public void Reset()
		{
			foreach( var cur in m_cropList )
			{
				cur.Value.Reset();
			}
			m_extraCount = 0;
		}

		public void AddCropStorage( int i_id )
		{
			VallaraDebug.Assert( i_id != 0, "Invalid mandragoraID!" );
			VallaraDebug.Assert( m_cropList.ContainsKey(i_id), "Invalid mandragoraID! id=" + i_id );

			MandragoraInformation mandraInfo = Singleton<MandragoraTable>.Instance.GetInfo(i_id);
			VallaraDebug.NullAssert(mandraInfo, "Not found mandragoraID! id=" + i_id);

			// The count stops rising at 99999999, but the add amount below is still accumulated.
			if( 99999999 > m_cropList[i_id].CropCount )
			{
				m_cropList[i_id].CropCount	+= 1;
			}

			ulong addCount = m_cropList[i_id].ReserveAddCount + mandraInfo.AddCount;
			// The pending total is capped at 100000000000000.
			if( addCount > 100000000000000 )
			{
				addCount = 100000000000000;
			}
			m_cropList[i_id].ReserveAddCount = addCount;
		}

		public ulong ComputeReserveAddCount()
		{
			ulong ans	= 0;
			foreach( var cur in m_cropList )
			{
				ans += cur.Value.ReserveAddCount;
			}
			ans += m_extraCount;
			return ans;
		}

		/// <summary>
		/// Returns the owned entry with the highest Rare, breaking ties toward the higher ID, or 0
		/// when nothing is owned.
		/// </summary>
		public int FindMostRare()
		{
			MandragoraInformation ans	= null;
			foreach( var cur in m_cropList )
			{	// 持っていない場合は最大レアの対象にしない.
				if( cur.Value.CropCount <= 0 )
					continue;

				MandragoraInformation mandraInfo = Singleton<MandragoraTable>.Instance.GetInfo(cur.Key);
				VallaraDebug.NullAssert(mandraInfo, "Not found mandragora! id=" + cur.Key);

				if( ans == null )
				{
					ans = mandraInfo;
				}
				else if( ans.Rare < mandraInfo.Rare )
				{
					ans = mandraInfo;
				}
				else if( ans.Rare == mandraInfo.Rare
						&& ans.ID < mandraInfo.ID )
				{
					ans = mandraInfo;
				}
			}
			return (ans != null) ? ans.ID : 0;
		}

		public List<CropInformation> GetStorage()
		{
			List<CropInformation> ans = new List<CropInformation>();
			foreach( var cur in m_cropList )
			{	// 0個所持のものは表示しなくていい.
				if( cur.Value.CropCount <= 0 )
					continue;

				ans.Add(cur.Value);
			}
			return ans;
		}

		/// <summary>
		/// 回数を保存している場合1つづつ返す.
		/// </summary>
		public int[] GetHistory( int i_max )
		{
			var list = GetStorage();
			list.Sort( ( CropInformation lhs, CropInformation rhs ) =>
			{
				// Sorts by descending MandragoraID.
				return rhs.MandragoraID - lhs.MandragoraID;
			});

			List<int> ans = new List<int>();
			foreach( var cur in list )
			{
				if( ans.Count >= i_max )
					break;

				// Each ID is repeated CropCount times until i_max entries are collected; for
				// example, with i_max 4, ID 7 owned 3 times and ID 2 owned twice give [7, 7, 7,
				// 2].
				for( int i=0; i<cur.CropCount; ++i )
				{
					if( ans.Count >= i_max )
						break;
					ans.Add(cur.MandragoraID);
				}
			}
			return ans.ToArray();
		}

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		private CropStorage()
		{}

		private Dictionary<int, CropInformation> m_cropList	= new Dictionary<int, CropInformation>();
		private ulong m_extraCount;
	}
}
