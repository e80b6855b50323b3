using UnityEngine;
using System;
using SaveSystem;

namespace Mandragora
{
	/// <summary>
	/// 栽培地情報.
	/// </summary>
	internal class GrowPointInformation
	{
		/// <summary>
		/// 種を植えた日時.
		/// </summary>
		public DateTime			PlantedDate{private set; get;}
		public ESeedType		SeedType{private set; get;}
		/// <summary>
		/// おおきくなーれ
		/// </summary>
		public int				MandragoraID{set; get;}
		/// <summary>
		/// おおきくなーれのレベル.
		/// </summary>
		public int				SeedLevel{set; get;}

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public GrowPointInformation( DateTime i_date, ESeedType i_seedType )
		{
			// MandragoraID and SeedLevel start at 0. Only they can be changed after construction.
			PlantedDate		= i_date;
			SeedType		= i_seedType;
			MandragoraID	= 0;
			SeedLevel		= 0;
		}

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public GrowPointInformation( DateTime i_date, ESeedType i_seedType, int i_mandraID, int i_seedLevel )
		{
			// Sets every field at once, including the grown mandragora and its level.
			PlantedDate		= i_date;
			SeedType		= i_seedType;
			MandragoraID	= i_mandraID;
			SeedLevel		= i_seedLevel;
		}
	}
}
