/*
 * Turns one comma-split row of the UFO level table into a level's settings and works out how many
 * hamsters a bet pays. Format checks the column count and then hands each column to SetValue by
 * its position in EFormat, so the column order of the table must match that enum. The AddHam
 * columns set the payout rule used by GetIncreaseCount, and GoalCount sets GoalScore. The last
 * column is parsed by UFOMinigameSpecialData into a list of typed special parameters, which
 * callers look up by EUFOSpecialDataType.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

namespace GameSystem.Minigame
{
	internal class UFOMinigameLevelData : MinigameLevelData 
	{

		#region define

		/// <summary>
		/// Column layout of one table row: the value of each member is its column index, giving
		/// fifteen columns in all.
		/// </summary>
		enum EFormat
		{
			AddHamBase,
			AddHamLevel,
			AddHamBet,
			GoalCount,
			GameTime,
			SetTimeMin,
			SetTimeMax,
			MoveMin,
			MoveMax,
			HamTypeCount,
			DownPointSeed,
			DownPointDifferent,
			SeedOdds,
            BGMPitch,
            Special,
		}

		/// <summary>
		/// How the bet level scales the payout: Plus adds a multiple of the base payout per bet
		/// step, Power passes it to GameUtility.Exp.
		/// </summary>
		enum EBetType
		{
			Plus,
			Power,
		}

		#endregion

		#region variable

		int m_goalCount;

		int m_addHamBase;
		int m_addHamLevel;
		int m_addHamBetCount;

		/// <summary>
		/// Set from the first token of the AddHamBet column; "+" selects Plus and any other token
		/// selects Power.
		/// </summary>
		EBetType m_addHamBetType;

		#endregion

		#region constructor

		public UFOMinigameLevelData()
		{
		}

		#endregion

		#region method

		/// <summary>
		/// 1-based level number, set by Format from the row's position in the table.
		/// </summary>
		public int Level { get; private set; }

		public int GameTime { get; private set; }


		public float SetTimeMin { get; private set; }
		public float SetTimeMax { get; private set; }

		public float MoveMin { get; private set; }
		public float MoveMax { get; private set; }

		public int HamTypeCount { get; private set; }

		public int DownPointSeed { get; private set; }
		public int DownPointDifferent { get; private set; }

		public float SeedOdds { get; private set; }

        public float BGMPitch { get; private set; }

        public UFOMinigameSpecialData Special { get; private set; }

		public override bool Format( int i_level, string[] i_valueList )
		{
			Vallara.VallaraDebug.NullAssert( i_valueList, "Not set i_valueList!" );

			var enumValues = System.Enum.GetValues( typeof( EFormat ) );

			int size = enumValues.Length;
			// A row with fewer than fifteen columns, such as an empty line, is rejected before any
			// value is set; extra columns are ignored.
			if( i_valueList.Length < size )
			{
				return false;
			}

			Level = i_level;

			// Column i is parsed as EFormat i; int.Parse and float.Parse throw on a malformed
			// value instead of returning false.
			for( int i = 0; i < size; i++ )
			{
				SetValue( i_valueList[ i ], ( EFormat )i );
			}

			return true;
		}

		public override int GetIncreaseCount( int i_bet )
		{
			// Base payout grows linearly with level, for example base 5 and 3 per level at level 2
			// gives 5 + 2 * 3 = 11.
			int increaseCount = m_addHamBase + ( Level * m_addHamLevel );

			if( m_addHamBetType == EBetType.Plus )
			{
				// The step size is fixed to the unscaled payout, so each bet step adds the same
				// amount: 11 at bet 2 with AddHamBet "+ 1" gives 11 + 11 + 11 = 33, and bet 0
				// returns 11 unchanged.
				int hamPerBetLevel = increaseCount;
				for( int i = 0; i < i_bet; i++ )
				{
					increaseCount += hamPerBetLevel * m_addHamBetCount;
				}
				return increaseCount;
			}
			else if( m_addHamBetType == EBetType.Power )
			{
				// Passes the base payout, the AddHamBet number and the bet level to
				// GameUtility.Exp and returns its result.
				return GameUtility.Exp( increaseCount, m_addHamBetCount, i_bet );
			}

			return increaseCount;
		}

		public override int GoalScore
		{
			get { return m_goalCount; }
		}

		#endregion

		#region private method

		void SetValue( string i_valStr, EFormat i_type )
		{
			switch( i_type )
			{
				case EFormat.AddHamBase:
				{
					m_addHamBase = int.Parse( i_valStr );
					break;
				}
				case EFormat.AddHamLevel:
				{
					m_addHamLevel = int.Parse( i_valStr );
					break;
				}
				case EFormat.AddHamBet:
				{
					string[] st = i_valStr.Split( new char[] {' '} );
					// AddHamBet holds two space-separated tokens, an operator and a number, such
					// as "+ 2".
					Vallara.VallaraDebug.Assert( st.Length >= 2, "Invalid SetValue! type=" + i_type );

					m_addHamBetType = ( st[0] == "+" ) ? EBetType.Plus : EBetType.Power;
					m_addHamBetCount = int.Parse( st[1] );
					break;
				}
				case EFormat.GoalCount:
				{
					m_goalCount = int.Parse( i_valStr );
					break;
				}

				case EFormat.GameTime:
				{
					GameTime = int.Parse( i_valStr );
					break;
				}
				case EFormat.SetTimeMin:
				{
					SetTimeMin = float.Parse( i_valStr, CultureInfo.InvariantCulture );
					break;
				}
				case EFormat.SetTimeMax:
				{
					SetTimeMax = float.Parse( i_valStr, CultureInfo.InvariantCulture );
					break;
				}
				case EFormat.MoveMin:
				{
					MoveMin = float.Parse( i_valStr, CultureInfo.InvariantCulture );
					break;
				}
				case EFormat.MoveMax:
				{
					MoveMax = float.Parse( i_valStr, CultureInfo.InvariantCulture );
					break;
				}
				case EFormat.HamTypeCount:
				{
					HamTypeCount = int.Parse( i_valStr );
					break;
				}
				case EFormat.DownPointSeed:
				{
					DownPointSeed = int.Parse( i_valStr );
					break;
				}
				case EFormat.DownPointDifferent:
				{
					DownPointDifferent = int.Parse( i_valStr );
					break;
				}
				case EFormat.SeedOdds:
				{
					SeedOdds = float.Parse( i_valStr, CultureInfo.InvariantCulture );
					break;
				}
                case EFormat.BGMPitch:
                    {
                        BGMPitch = float.Parse( i_valStr, CultureInfo.InvariantCulture );
                        break;
                    }
                case EFormat.Special:
                    {
                        // The Special column is parsed into its own parameter list; an empty
                        // column gives an empty list.
                        Special = new UFOMinigameSpecialData( i_valStr );
                        break;
                    }
				default:
				{
					Vallara.VallaraDebug.Assert( false, "Invalid type! type=" + i_type );
					break;
				}
			}
		}

		#endregion

	}

    /// <summary>
    /// Holds the optional special rules of a UFO level, parsed from one column and looked up by
    /// EUFOSpecialDataType.
    /// </summary>
    public class UFOMinigameSpecialData
    {

        List< UFOMinigameSpecialParamBase > m_paramList = new List<UFOMinigameSpecialParamBase>();

        public UFOMinigameSpecialData( string i_format )
        {
            // An empty column means the level has no special rules, so the list stays empty.
            if( i_format == string.Empty )
            {
                return;
            }

            // Items are separated by '|', and each item has the form "Type:value", where Type must
            // be an EUFOSpecialDataType member name.
            string[] itemList = i_format.Split( new char[] {'|'} );
            foreach( string item in itemList )
            {
                string[] values = item.Split( new char[] {':'} );

                // Enum.Parse throws on a name that is not in EUFOSpecialDataType, and values[1]
                // throws when an item has no ':' part.
                EUFOSpecialDataType type = ( EUFOSpecialDataType )System.Enum.Parse( typeof( EUFOSpecialDataType ), values[ 0 ] );
                switch( type )
                {
                    case EUFOSpecialDataType.BombItem:
                    {
                        // All five handled types store a float value, so they must be read back
                        // with GetParam<float>; any other type is parsed but not stored.
                        m_paramList.Add( new UFOMinigameSpecialParam< float >( type, float.Parse( values[ 1 ], CultureInfo.InvariantCulture ) ) );
                        break;
                    }
                    case EUFOSpecialDataType.LineSeed:
                    {
                        m_paramList.Add( new UFOMinigameSpecialParam< float >( type, float.Parse( values[ 1 ], CultureInfo.InvariantCulture ) ) );
                        break;
                    }
                    case EUFOSpecialDataType.WalkMandragora:
                    {
                        m_paramList.Add( new UFOMinigameSpecialParam< float >( type, float.Parse( values[ 1 ], CultureInfo.InvariantCulture ) ) );
                        break;
                    }
                    case EUFOSpecialDataType.SwitchTarget:
                    {
                        m_paramList.Add( new UFOMinigameSpecialParam< float >( type, float.Parse( values[ 1 ], CultureInfo.InvariantCulture ) ) );
                        break;
                    }
                    case EUFOSpecialDataType.SwitchRoute:
                    {
                        m_paramList.Add( new UFOMinigameSpecialParam<float>( type, float.Parse( values[ 1 ], CultureInfo.InvariantCulture ) ) );
                        break;
                    }
                    default:
                    {
                        break;
                    }
                }
            }
        }

        public bool IsExistType( EUFOSpecialDataType i_type )
        {
            // When a type appears more than once, this and GetParam both use the first match.
            return ( m_paramList.Find( param => param.Type == i_type ) != null );
        }
		
		public TValue GetParam< TValue >( EUFOSpecialDataType i_type )
		{
            UFOMinigameSpecialParamBase data = m_paramList.Find( param => param.Type == i_type );
            Vallara.VallaraDebug.NullAssert( data, "Not found param! type=" + i_type );
            
			// The as-cast yields null when TValue differs from the stored value type, which the
			// assert below reports.
			UFOMinigameSpecialParam< TValue > result = data as UFOMinigameSpecialParam< TValue >;
			Vallara.VallaraDebug.NullAssert( result, "Not found param!" );

			return result.Value;
		}
    }

    /// <summary>
    /// Untyped base that lets parameters with different value types share one list and be matched
    /// by Type.
    /// </summary>
    public class UFOMinigameSpecialParamBase
    {
        public UFOMinigameSpecialParamBase() { }
        public EUFOSpecialDataType Type { get; protected set; }
    }

    /// <summary>
    /// Pairs a special type with its parsed value; both are set once in the constructor.
    /// </summary>
    public class UFOMinigameSpecialParam< TValue > : UFOMinigameSpecialParamBase
    {
        public UFOMinigameSpecialParam( EUFOSpecialDataType i_type, TValue i_value )
        {
            Type = i_type;
            Value = i_value;
        }
        
        public TValue Value { get; private set; }
    }
}
