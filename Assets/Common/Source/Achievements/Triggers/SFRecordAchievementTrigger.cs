using System;

namespace Assets.Common.Source.Achievements.Triggers {
	/// <summary>
	/// Survive Limit seconds in a round, taking at most MaxBites bites: the score is the best whole
	/// seconds survived within that bite count.
	/// </summary>
	[Serializable]
	public class SFRecordAchievementTrigger : SFAchievementTrigger {
		/// <summary>
		/// -1 sets no bite limit.
		/// </summary>
		public int MaxBites = -1;

		public override SFAchievementTriggerType GetTriggerType() {
			return SFAchievementTriggerType.RecordTrigger;
		}

		public bool NotifyRecordUpdated(float start, float current, int bites) {
			// current is the round's elapsed time (start is the time the round started).
			if (MaxBites >= 0 && bites > MaxBites) {
				return false;
			}

			return AddScore((float)Math.Floor(current) - GetScore());
		}
	}
}
