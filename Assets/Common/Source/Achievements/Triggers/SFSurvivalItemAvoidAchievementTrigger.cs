using System;

namespace Assets.Common.Source.Achievements.Triggers {
	/// <summary>
	/// Avoid Limit fish of an id.
	/// </summary>
	[Serializable]
	public class SFSurvivalItemAvoidAchievementTrigger : SFAchievementTrigger {
		/// <summary>
		/// The fish's name (without "(Clone)"); empty counts any.
		/// </summary>
		public string ItemId;

		public override SFAchievementTriggerType GetTriggerType() {
			return SFAchievementTriggerType.SurvivalItemAvoidTrigger;
		}

		public bool NotifyItemAvoided(string id) {
			return Matches(ItemId, id) && AddScore(1f);
		}
	}
}
