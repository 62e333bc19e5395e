using System;

namespace Assets.Common.Source.Achievements.Triggers {
	/// <summary>
	/// Lose Limit times (one by default) with a survival time between MinTime and MaxTime seconds.
	/// </summary>
	[Serializable]
	public class SFLoseAchievementTrigger : SFAchievementTrigger {
		public float MinTime;

		/// <summary>
		/// 0 sets no upper bound.
		/// </summary>
		public float MaxTime;

		public override SFAchievementTriggerType GetTriggerType() {
			return SFAchievementTriggerType.LostTrigger;
		}

		public bool NotifyLost(float time) {
			return time >= MinTime && (MaxTime <= 0f || time <= MaxTime) && AddScore(1f);
		}
	}
}
