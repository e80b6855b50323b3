/*
 * Keeps per-minigame play state and per-level tuning tables, and works out bets, payouts, clear
 * checks and share messages from them. Selected bet, level and high score each live in a
 * dictionary keyed by EMinigameType, and the Current* properties read and write the entry for
 * CurrentMinigameType, so that type must be set before they are used. Per-level best scores are
 * read from and written to SaveVariable's MinigameHiScoreList. PostLoadSaveData rebuilds the
 * cached high scores from those saved lists. Level tables come from LoadAssetFile and are indexed
 * by 1-based level number.
 */
using UnityEngine;
using System.Collections.Generic;
using SaveSystem;

namespace GameSystem.Minigame
{

    /// <summary>
    /// Minigame storage.
    /// </summary>
    public class MinigameStorage : Vallara.Singleton<MinigameStorage>
    {
		#region define

		/// <summary>
		/// Minimum number of level rows LoadAssetFile expects a table to contain; fewer parsed rows
		/// trips its assert.
		/// </summary>
		public const int DEFAULT_DATASIZE = 99;
		
		#endregion

        #region variable

		/// <summary>
		/// Key for every Current* property; changing it switches which entry of each per-type
		/// dictionary those properties touch.
		/// </summary>
		EMinigameType m_currentMinigameType;

		/// <summary>
		/// The constructor seeds an entry for every EMinigameType (bet 0, level 1, high score 0),
		/// so indexing by any enum value cannot miss a key.
		/// </summary>
		Dictionary<EMinigameType, int> m_betIDList = new Dictionary<EMinigameType, int>();
		Dictionary<EMinigameType, int> m_levelList = new Dictionary<EMinigameType, int>();
		Dictionary<EMinigameType, int> m_hiScoreList = new Dictionary<EMinigameType, int>();

		/// <summary>
		/// Minigame level data list.
		/// </summary>
		Dictionary<EMinigameType, List<MinigameLevelData>> m_levelDataList = new Dictionary<EMinigameType, List<MinigameLevelData>>();

		/// <summary>
		/// Indexed by bet ID, so valid bet IDs are 0 to 4; a larger ID makes GetBetHamsterCount and
		/// CurrentBetHamsterCount throw IndexOutOfRangeException.
		/// </summary>
		readonly ulong[] BET_COUNT = new ulong[]
		{
			1000,
			10000,
			100000,
			1000000,
			10000000,
		};

		/// <summary>
		/// Indexed by the integer value of EMinigameType, so the entries must follow the enum's
		/// declaration order.
		/// </summary>
		readonly string[] MINIGAME_NAME = new string[]
		{
			"UFOにハムを乗せろ！",
			"宇宙探索",
		};

		/// <summary>
		/// Multiplier GetIncreaseRate applies to the Space minigame; every other type uses 1.
		/// </summary>
		readonly float SPACE_RATE = 0.1f;

		bool m_recordFlag = false;

		#endregion
	
        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MinigameStorage"/> class.
        /// </summary>
        MinigameStorage()
        {
			// Dictionary.Add throws on a repeated key, so this seeding runs only once, when the
			// singleton is constructed.
			foreach( EMinigameType minigame in System.Enum.GetValues( typeof( EMinigameType ) ) )
			{
				m_betIDList.Add( minigame, 0 );
				m_levelList.Add( minigame, 1 );
				m_hiScoreList.Add( minigame, 0 );
			}

			// Checks that every enum value has a display name, which CurrentMinigameName relies
			// on.
			Vallara.VallaraDebug.Assert( MINIGAME_NAME.Length == System.Enum.GetValues( typeof( EMinigameType ) ).Length, "Not size MINIGAME_NAME!" );
		}

        #endregion

		#region property

		/// <summary>
		/// Gets or sets the type of the current minigame.
		/// </summary>
		/// <value>The type of the current minigame.</value>
		public EMinigameType CurrentMinigameType
		{
			get { return m_currentMinigameType; }
			set { m_currentMinigameType = value; }
		}	

		/// <summary>
		/// Gets or sets the current bet.
		/// </summary>
		/// <value>The current bet.</value>
		public int CurrentBetID
		{
			// Uses m_betIDList's entry for CurrentMinigameType, so each minigame remembers its own
			// bet.
			get { return m_betIDList[ CurrentMinigameType ]; }
			set { m_betIDList[ CurrentMinigameType ] = value; }
		}

		/// <summary>
		/// Gets or sets the current level.
		/// </summary>
		/// <value>The current level.</value>
		public int CurrentLevel
		{
			get { return m_levelList[ CurrentMinigameType ]; }
			set { m_levelList[ CurrentMinigameType ] = value; }
		}

		public Color CurrentLevelColor
		{
			get
			{
				return Color.red;
			}
		}

		public int CurrentHiScore
		{
			get { return m_hiScoreList[ CurrentMinigameType ];  }
			set { m_hiScoreList[ CurrentMinigameType ] = value; }
		}

		public bool RecordFlag
		{
			get { return m_recordFlag; }
			set { m_recordFlag = value; }
		}

		public ulong CurrentBetHamsterCount
		{
			get
			{
				// Maps the current bet ID to its bet amount; for example bet ID 2 gives 100000.
				return BET_COUNT[CurrentBetID];
			}
		}
		
		public string CurrentMinigameName
		{
			get
			{
				// Guards the array index below against an enum value that has no name entry.
				Vallara.VallaraDebug.Assert(MINIGAME_NAME.Length > (int)CurrentMinigameType, "Not set MINIGAME_NAME!");
				return MINIGAME_NAME[(int)CurrentMinigameType];
			}
		}

		#endregion

		#region method 

		/// <summary>
		/// Loads the asset file.
		/// </summary>
		/// <param name="i_asset">I asset.</param>
		public void LoadAssetFile( TextAsset i_asset, EMinigameType i_type )
		{
			// Only the UFO type builds a level table here; for any other type nothing is stored,
			// so later GetLevelData calls return null and GetIncreaseCount returns 0.
			switch( i_type )
			{
			case EMinigameType.UFO:
				LoadAssetFile<UFOMinigameLevelData>( i_asset, i_type );
				break;
			}
		}

		/// <summary>
		/// Posts the load save data.
		/// </summary>
		public void PostLoadSaveData()
		{
			// Must run after save data is loaded, because GetScoreList asserts the saved list
			// exists for each type.
			foreach( EMinigameType minigame in System.Enum.GetValues( typeof( EMinigameType ) ) )
			{
				List< int > scoreList = GetScoreList( minigame );
				int hiScore = 0;
				foreach( int score in scoreList )
				{
					// Keeps the maximum per-level score, starting from 0, so saved scores [3, 9,
					// 5] give 9 and an all-negative list gives 0.
					if( hiScore < score )
					{
						hiScore = score;
					}
				}

				m_hiScoreList[ minigame ] = hiScore;
			}
		}

		/// <summary>
		/// Determines whether this instance is clear the specified i_score.
		/// </summary>
		/// <returns><c>true</c> if this instance is clear the specified i_score; otherwise, <c>false</c>.</returns>
		/// <param name="i_score">I score.</param>
		public bool IsClearCurrentMinigame( int i_level )
		{
			return IsClearMinigame( CurrentMinigameType, i_level );
		}

		public bool IsClearMinigame( EMinigameType i_type, int i_level )
		{
			if( i_type == EMinigameType.UFO )
			{
				List< int > scoreList = GetScoreList( i_type );
				// Levels are 1-based, so level n reads scoreList[n - 1] and must be in 1 to
				// scoreList.Count.
				Vallara.VallaraDebug.Assert( ( i_level > 0 ) && ( i_level < scoreList.Count + 1 ), "Invalid level! level=" + i_level + ", size=" + scoreList.Count );

				MinigameLevelData levelData = GetLevelData( i_level, i_type );
				Vallara.VallaraDebug.NullAssert( levelData, "Not found levelData! level=" + i_level );
	        
				// A UFO level counts as cleared once its saved best score reaches that level's
				// GoalScore.
				return ( scoreList[ i_level - 1 ] >= levelData.GoalScore );
			}
			else if( i_type == EMinigameType.Space )
			{
				// Space has no per-level goal: a level counts as cleared when its number is at
				// most the high score, so a high score of 7 clears levels 1 to 7.
				int hiScore = m_hiScoreList[i_type];
				return i_level <= hiScore;
			}

			return false;
		}

		/// <summary>
		/// Applies the play minigame.
		/// </summary>
		public void ApplyPlayMinigame()
		{
			// Adds the current bet amount to the saved running total and counts one more play of
			// this minigame in the save data.
			Vallara.Singleton< SaveVariable >.Instance.MinigameBetCount += CurrentBetHamsterCount;
			Vallara.Singleton< SaveVariable >.Instance.MinigamePlayCountList[ CurrentMinigameType ] += 1;

            // ノルマ更新・ミニゲームを特定回数プレイする
            Norm.NormTable.Instance.UpdateNorm_PlayMinigame();
		}

		/// <summary>
		/// Applaies the current score.
		/// </summary>
		/// <param name="i_newScore">I new score.</param>
		public void ApplyCurrentScore( int i_newScore )
		{	
			// GetScoreList returns the List held by the save dictionary, so the write below
			// changes the saved score in place.
			List< int > scoreList = GetScoreList( CurrentMinigameType );
			// Only a better score replaces the stored per-level best; a lower one leaves it
			// unchanged.
			if( scoreList[ CurrentLevel - 1 ] < i_newScore )
			{
				scoreList[ CurrentLevel - 1 ] = i_newScore;
			}

			// The cross-level high score is raised here too, keeping it equal to what
			// PostLoadSaveData would compute.
			if( CurrentHiScore < i_newScore )
			{
				CurrentHiScore = i_newScore;
			}

            // ノルマ更新・ミニゲームをクリアする
            Norm.NormTable.Instance.UpdateNorm_ClearMinigame();
	    }

		public int GetCurrentIncreaseCount()
		{
			return GetIncreaseCount( CurrentBetID, CurrentLevel, CurrentMinigameType );
		}

		public int GetIncreaseCount( int i_bet, int i_level, EMinigameType i_minigame )
		{
			// Null when no table is loaded for this type, in which case the payout is 0.
			MinigameLevelData levelData = GetLevelData( i_level, i_minigame );
			if( levelData != null )
			{
				return levelData.GetIncreaseCount( i_bet );
			}

			return 0;
		}

		public ulong GetCurrentIncreaseRate()
		{
			return GetIncreaseRate( CurrentBetID, CurrentMinigameType ); 
		}

		public ulong GetIncreaseRate( int i_bet, EMinigameType i_minigame )
		{
			// Base rate is the bet amount; for example bet ID 0 on Space gives (ulong)(1000 *
			// 0.1f) = 100, and on UFO 1000.
			ulong rate = GetBetHamsterCount( i_bet );

			float paramRate = 1;
			switch( i_minigame )
			{
			case EMinigameType.Space:
				paramRate = SPACE_RATE;
				break;
			}

			// The float product is truncated toward zero by the ulong cast.
			return (ulong)( rate * paramRate );
		}

		public ulong GetBetHamsterCount( int i_betID )
		{
			return BET_COUNT[i_betID];
		}

		public TMinigameData GetCurrentMinigameData< TMinigameData >() where TMinigameData : MinigameLevelData
		{
			// Returns null when the stored entry is not of type TMinigameData, because
			// GetLevelData uses an as-cast.
			return GetLevelData< TMinigameData >( CurrentLevel, CurrentMinigameType );
		}

		/// <summary>
		/// Gets the social message.
		/// </summary>
		/// <returns><c>true</c>, if social message was gotten, <c>false</c> otherwise.</returns>
		/// <param name="i_score">I score.</param>
		public string GetSocialMessage( EMinigameType i_minigameType, int i_score, int i_level, bool i_isClear )
		{
			// Builds the text from the level, score and clear flag for UFO, and only from the
			// score for Space; any other type returns an empty string.
			string message = string.Empty;

			switch (i_minigameType)
			{
				case EMinigameType.UFO:
					{
						message += "Lv." + i_level + "：";
						message += "スコア" + i_score.ToString() + "匹で";
						message += (i_isClear ? "クリアしたよ！ " : "惜しくも失敗！ ");
						break;
					}

				case EMinigameType.Space:
					{
						// A score of zero or below selects the failure text, any positive score
						// the success text that includes the count.
						if (i_score <= 0)
						{
							message += "誰も見つけられずに失敗！ ";
						}
						else
						{
							message += i_score.ToString() + "匹のハムスターの救助に成功！ ";
						}
						break;
					}
			}

			return message;
		}

		public string GetSocialMessage( int i_score, bool i_isClear )
		{
			return GetSocialMessage( CurrentMinigameType, i_score, CurrentLevel, i_isClear );
		}


		#endregion

		#region private method

		/// <summary>
		/// Loads the asset file.
		/// </summary>
		/// <param name="i_asset">I asset.</param>
		void LoadAssetFile< TMinigame >( TextAsset i_asset, EMinigameType i_type ) where TMinigame : MinigameLevelData, new()
		{
			Vallara.VallaraDebug.NullAssert( i_asset, "Not set i_asset!" );
			Vallara.VallaraDebug.Assert( string.IsNullOrEmpty( i_asset.text ) == false, "Invalid i_asset!" );

			List< MinigameLevelData > levelDataList = new List< MinigameLevelData >();
			
			// Each line of the asset is one level, and its 1-based position becomes the level
			// number passed to Format.
			string[] line_list = i_asset.text.Split( new char[] {'\n'} );
			for( int i = 0, size = line_list.Length; i < size; i++ )
			{
				string line = line_list[i];
				
				string[] param_list = line.Split( new char[] {','} );
			
				TMinigame parameter = new TMinigame();
				bool isFormat = parameter.Format( i + 1, param_list );
				// The first line Format rejects, such as one with too few columns or an empty
				// trailing line, ends the table, and every later line is ignored.
				if( isFormat == false )
				{
					break;
				}
				levelDataList.Add( parameter );
			}

			// The table must hold at least DEFAULT_DATASIZE (99) levels.
			Vallara.VallaraDebug.Assert( ( levelDataList.Count >= DEFAULT_DATASIZE ), "Invalid data size! size=" + levelDataList.Count );
			// Dictionary.Add throws if a table for this type is already loaded, so each type can
			// be loaded only once.
			m_levelDataList.Add( i_type, levelDataList );
		}

		/// <summary>
		/// Gets the level data.
		/// </summary>
		/// <returns>The level data.</returns>
		/// <param name="i_level">I level.</param>
		TMinigameData GetLevelData< TMinigameData >( int i_level, EMinigameType i_type ) where TMinigameData : MinigameLevelData
		{
			// A type with no loaded table yields null instead of throwing.
			if( !m_levelDataList.ContainsKey( i_type ) )
			{
				return null;
			}

			List< MinigameLevelData > levelList = m_levelDataList[ i_type ];

			int level_index = i_level - 1;
			// Only the upper bound is asserted; level 1 maps to index 0.
			Vallara.VallaraDebug.Assert( level_index < levelList.Count, "Invalid MinigameLevel! type=" + i_type + " levelIndex=" + level_index + " + size=" + levelList.Count );
			
			return levelList[ level_index ] as TMinigameData;
		}

		MinigameLevelData GetLevelData( int i_level, EMinigameType i_type )
		{
			return GetLevelData< MinigameLevelData >( i_level, i_type );
		}

		List< int > GetScoreList( EMinigameType i_type )
		{
			// The save data must hold a score list for the type before any score or clear query
			// runs.
			Vallara.VallaraDebug.Assert( Vallara.Singleton< SaveVariable >.Instance.MinigameHiScoreList.ContainsKey( i_type ), "Not set minigameScore! type=" + i_type );
			return Vallara.Singleton< SaveVariable >.Instance.MinigameHiScoreList[ i_type ];
		}
	
		#endregion

	}

}
