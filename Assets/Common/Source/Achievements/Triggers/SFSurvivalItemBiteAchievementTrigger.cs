using System;

namespace Assets.Common.Source.Achievements.Triggers {
	/// <summary>
	/// Be bitten Limit times by fish of an id.
	/// </summary>
	[Serializable]
	public class SFSurvivalItemBiteAchievementTrigger : SFAchievementTrigger {
		/// <summary>
		/// The fish's name (without "(Clone)"); empty counts any.
		/// </summary>
		public string ItemId;

		/// <summary>
		/// Counts only bites with this dead flag: false the bites taken while alive, true the ones
		/// that come when no lives are left.
		/// </summary>
		public bool Dead;

		public override SFAchievementTriggerType GetTriggerType() {
			return SFAchievementTriggerType.SurvivalItemBiteTrigger;
		}

		public bool NotifyItemBite(string id, bool dead) {
			return dead == Dead && Matches(ItemId, id) && AddScore(1f);
		}
	}
}
