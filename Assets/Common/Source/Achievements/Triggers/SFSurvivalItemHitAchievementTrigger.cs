using System;

namespace Assets.Common.Source.Achievements.Triggers {
	/// <summary>
	/// Be bumped Limit times by fish of an id.
	/// </summary>
	[Serializable]
	public class SFSurvivalItemHitAchievementTrigger : SFAchievementTrigger {
		/// <summary>
		/// The fish's name (without "(Clone)"); empty counts any.
		/// </summary>
		public string ItemId;

		public override SFAchievementTriggerType GetTriggerType() {
			return SFAchievementTriggerType.SurvivalItemHitTrigger;
		}

		public bool NotifyItemHit(string id) {
			return Matches(ItemId, id) && AddScore(1f);
		}
	}
}
