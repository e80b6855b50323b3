using UnityEngine;

namespace GameSystem.Minigame
{
	/// <summary>
	/// Minigame level data base class.
	/// </summary>
	public abstract class MinigameLevelData
	{
	
		#region property

		public abstract int GoalScore { get; }

		#endregion

		#region method

		/// <summary>
		/// Each subclass defines how i_level and i_valueList are used and what the returned bool
		/// means.
		/// </summary>
		public abstract bool Format( int i_level, string[] i_valueList );

		/// <summary>
		/// Gets the increase count.
		/// </summary>
		/// <returns>The increase count.</returns>
		/// <param name="i_bet">I bet.</param>
		public abstract int GetIncreaseCount( int i_bet );

		#endregion

	}

}
