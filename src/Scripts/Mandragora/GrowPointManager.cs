/*
 * Holds the farm as a height-by-width grid of GrowPointInformation, in which a null cell means an
 * empty plot. HeightSize and WidthSize must be set before PostLoadGrowPointList, which allocates
 * the grid from them and copies in the saved flat array. ApplySaveData flattens the grid back row
 * by row using the current sizes. Plots are created with SetNewGrowPointInformation, updated
 * through the SetEdit overloads and emptied with ClearGrowPointInformation. For merging, the merge
 * table is asked to search the whole grid for a match, and MergeMandragora writes each point's
 * result back into the cells.
 */
using UnityEngine;
using System;
using Vallara;
using GameSystem;
using SaveSystem;

using Debug = UnityEngine.Debug;

namespace Mandragora
{
	/// <summary>
	/// 栽培地管理.
	/// </summary>
	internal class GrowPointManager : Singleton<GrowPointManager>
	{
		/// <summary>
		/// 高さデフォルト値.
		/// </summary>
		private const int DEFAULT_HEIGHT = 4;
		/// <summary>
		/// 横サイズデフォルト値.
		/// </summary>
		private const int DEFAULT_WIDTH = 6;

		/// <summary>
		/// 高さ.
		/// </summary>
		public int HeightSize
		{
			set
			{
				// Values below 1 become 1, so the grid always has at least one row.
				m_heightSize = Mathf.Max(1, value);
			}
			get
			{
				return m_heightSize;
			}
		}
		/// <summary>
		/// 横.
		/// </summary>
		public int WidthSize
		{
			set
			{
				// Likewise, the grid always has at least one column.
				m_widthSize = Mathf.Max(1, value);
			}
			get
			{
				return m_widthSize;
			}
		}

		/// <summary>
		/// 栽培地の作成.
		/// </summary>
		public void PostLoadGrowPointList()
		{
			// The grid is allocated before the save check, so when there are no saved points every
			// cell starts out null.
			m_pointList = new GrowPointInformation[m_heightSize, m_widthSize];

			var savedPoints = Singleton<SaveVariable>.Instance.GrowPoints;
			if( savedPoints == null )
				return;

			int heightSize = Singleton<SaveVariable>.Instance.FarmPointHeightSize;
			int widthSize = Singleton<SaveVariable>.Instance.FarmPointWidthSize;
			// The saved sizes are raised to at least 4 rows and 6 columns, and those values bound
			// the copy loop.
			heightSize = Mathf.Max(heightSize, DEFAULT_HEIGHT);
			widthSize = Mathf.Max(widthSize, DEFAULT_WIDTH);

			for( int heightIndex=0; heightIndex<heightSize; ++heightIndex )
			{
				for( int widthIndex=0; widthIndex<widthSize; ++widthIndex )
				{
					// Row-major layout: with widthSize 6, cell (2, 3) reads saved index 2 * 6 + 3
					// = 15.
					int tableIndex = heightIndex * widthSize + widthIndex;
					m_pointList[heightIndex, widthIndex] = savedPoints[tableIndex];
				}
			}
		}

		public void ApplySaveData()
		{
			SaveVariable saveData = Singleton<SaveVariable>.Instance;
			saveData.FarmPointHeightSize = m_heightSize;
			saveData.FarmPointWidthSize = m_widthSize;
			// A fresh flat array sized height × width replaces the previous saved one on every
			// call.
			saveData.GrowPoints = new GrowPointInformation[ m_heightSize * m_widthSize ];
			for( int i=0; i<m_heightSize; ++i )
			{
				for( int j=0; j<m_widthSize; ++j )
				{
					// Uses the same row-major index as PostLoadGrowPointList, so a save followed
					// by a load puts each plot back in its own cell.
					int index = i * m_widthSize + j;
					saveData.GrowPoints[index] = m_pointList[i, j];
				}
			}
		}

		/// <summary>
		/// 指定のインデックス情報を取得.
		/// </summary>
		public GrowPointInformation GetGrowPointInformation( int i_height, int i_width )
		{
			VallaraDebug.Assert( i_height >= 0 && i_height < HeightSize, "over point HeightSize! height=" + i_height + ", max=" + HeightSize );
			VallaraDebug.Assert( i_width >= 0 && i_width < WidthSize, "over point WidthSize! width=" + i_width + ", max=" + WidthSize );

			return m_pointList[i_height, i_width];
		}

		/// <summary>
		/// 新規管理情報の登録
		/// </summary>
		public void SetNewGrowPointInformation( int i_height, int i_width, DateTime i_date, ESeedType i_seedType )
		{
			// A new plot is expected only on an empty cell; IsExistGrowPoint also runs the bounds
			// asserts.
			VallaraDebug.Assert( IsExistGrowPoint(i_height, i_width) == false,  "already grow point! height=" + i_height + ", width=" + i_width );

			// The two-argument constructor starts the plot with MandragoraID 0 and SeedLevel 0.
			m_pointList[i_height, i_width] = new GrowPointInformation(i_date, i_seedType);
		}
		/// <summary>
		/// マンドラゴラ情報の変更
		/// </summary>
		public void SetEditGrowPointInformation( int i_height, int i_width, int i_mandragoraID )
		{
			VallaraDebug.Assert( IsExistGrowPoint(i_height, i_width) == true,  "already grow point! height=" + i_height + ", width=" + i_width );

			GrowPointInformation growPoint = GetGrowPointInformation(i_height, i_width);
			VallaraDebug.NullAssert( growPoint, "Not found growPoint! height=" + i_height + ", width=" + i_width );
			// Only the ID changes; the seed level and planted date stay as they were.
			growPoint.MandragoraID = i_mandragoraID;
		}
		/// <summary>
		/// マンドラゴラ情報の変更
		/// </summary>
		public void SetEditGrowPointInformation( int i_height, int i_width, int i_mandragoraID, int i_seedLevel )
		{
			VallaraDebug.Assert( IsExistGrowPoint(i_height, i_width) == true,  "already grow point! height=" + i_height + ", width=" + i_width );

			GrowPointInformation growPoint = GetGrowPointInformation(i_height, i_width);
			VallaraDebug.NullAssert( growPoint, "Not found growPoint! height=" + i_height + ", width=" + i_width );
			growPoint.MandragoraID	= i_mandragoraID;
			growPoint.SeedLevel		= i_seedLevel;
		}

		/// <summary>
		/// 指定の情報の削除.
		/// </summary>
		public void ClearGrowPointInformation( int i_height, int i_width )
		{
			VallaraDebug.Assert( i_height >= 0 && i_height < HeightSize, "over point HeightSize! height=" + i_height + ", max=" + HeightSize );
			VallaraDebug.Assert( i_width >= 0 && i_width < WidthSize, "over point WidthSize! width=" + i_width + ", max=" + WidthSize );

			// Null marks the cell as empty for IsExistGrowPoint and for the merge search.
			m_pointList[i_height, i_width] = null;
		}

		/// <summary>
		/// おおきくなーれが存在しているか?.
		/// </summary>
		public bool IsExistGrowPoint( int i_height, int i_width )
		{
			return GetGrowPointInformation(i_height, i_width) != null;
		}

		/// <summary>
		/// マージ可能か?.
		/// </summary>
		public bool CanMerge()
		{
			// チュートリアルでマージは発生させない
			if (Singleton<SaveVariable>.Instance.TutorialStep != global::Tutorial.ETutorialStep.Complete)
			{
				// Merging is blocked until the tutorial step is Complete.
				return false; 
			}
			return FindMergeInformation() != null;
		}

		/// <summary>
		/// マージ可能な場合は実際に合成を行う.
		/// </summary>
		public MergeInformation MergeMandragora()
		{
			// The search runs again instead of reusing CanMerge's result, and this method does not
			// check the tutorial step itself.
			MergeInformation mergeInfo = FindMergeInformation();
			if( mergeInfo == null )
				return null;
			foreach( var cur in mergeInfo.PointInfoList )
			{
				var hIndex = cur.HeightIndex;
				var wIndex = cur.WidthIndex;
				var afterID = cur.AfterMandragoraID;
				// AfterMandragoraID 0 means the point is used up and its cell emptied; otherwise
				// the plot keeps its seed level and planted date and takes the new ID.
				if( afterID == 0 )
				{
					ClearGrowPointInformation(hIndex, wIndex);
				}
				else
				{
					SetEditGrowPointInformation(hIndex, wIndex, afterID);
				}
			}
			return mergeInfo;
		}

		/// <summary>
		/// マージ情報.
		/// </summary>
		private MergeInformation FindMergeInformation()
		{
			// The merge table receives the live grid and the current sizes.
			return Singleton<MergeTable>.Instance.FindMergeInformation( m_pointList, HeightSize, WidthSize );
		}

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		private GrowPointManager()
		{}

		/// <summary>
		/// フィールド.
		/// </summary>
		private GrowPointInformation[,] m_pointList;
		/// <summary>
		/// X軸要素数.
		/// </summary>
		private int m_heightSize = 1;
		/// <summary>
		/// Y軸要素数.
		/// </summary>
		private int m_widthSize = 1;
	}
}
