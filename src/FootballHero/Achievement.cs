/*
 * Achievement asset whose unlock state is computed from local player statistics rather than
 * stored. Every threshold must be at or below the matching PlayerStat value. Progress is all or
 * nothing, 100 or 0. NeedsUpdate compares that progress with a platform achievement to tell
 * whether the remote record is behind.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;

namespace FootballHero
{
	public class Achievement : ScriptableObject
	{

		[Serializable]
		private class PlatformIDs
		{
			public string iOS = string.Empty;
			public string android = string.Empty;
		}

		[SerializeField]
		private PlatformIDs ids;

		[NonSerialized]
		public bool synced;

		[SerializeField]
		private int enemiesKilled;
		[SerializeField]
		private int gamesPlayed;
		[SerializeField]
		private float travelMetersTotal;
		[SerializeField]
		private float travelMeters;
		[SerializeField]
		private int scoreTotal;
		[SerializeField]
		private int bestScore;
		[SerializeField]
		private int goals3InARow;
		[SerializeField]
		private int goals7InARow;
		[SerializeField]
		private int goals15InARow;
		[SerializeField]
		private int goals20InARow;
		[SerializeField]
		private int goals30InARow;

		public string Id {
			get {
                // The android id is returned on every platform.
                return ids.android;
			}
		}

		public bool Unlocked {
			get {
				// A threshold left at 0 is met by any stat of 0 or more, so an asset constrains
				// only the stats it sets.
				return enemiesKilled <= PlayerStat.EnemiesKilled &&
				       gamesPlayed <= PlayerStat.GamesPlayed &&
				       travelMetersTotal <= PlayerStat.TravelMetersTotal &&
				       travelMeters <= PlayerStat.TravelMeters &&
				       scoreTotal <= PlayerStat.ScoreTotal &&
				       bestScore <= PlayerStat.BestScore &&
				       goals3InARow <= PlayerStat.Goals3Row &&
				       goals7InARow <= PlayerStat.Goals7Row &&
				       goals15InARow <= PlayerStat.Goals15Row &&
				       goals20InARow <= PlayerStat.Goals20Row &&
				       goals30InARow <= PlayerStat.Goals30Row;
			}
		}

		public double GetProgress() {
			return Unlocked ? 100.0f : 0.0f;
		}

		public bool NeedsUpdate( IAchievement remoteAchievement, out double progress ) {
			progress = Unlocked ? 100.0f : 0.0f;
			if ( remoteAchievement.id != Id ) {
				return false;
			}

			// Example: when unlocked, a remote value of 40 returns true and a remote 100 returns
			// false. A mismatched id returns false, but progress is still set.
			return progress > remoteAchievement.percentCompleted;
		}

	}
}
