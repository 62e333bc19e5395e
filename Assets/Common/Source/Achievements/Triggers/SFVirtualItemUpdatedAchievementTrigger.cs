using System;

namespace Assets.Common.Source.Achievements.Triggers {
	/// <summary>
	/// Gain Limit of a virtual item (a currency or a good): each positive amount gained counts.
	/// </summary>
	[Serializable]
	public class SFVirtualItemUpdatedAchievementTrigger : SFAchievementTrigger {
		/// <summary>
		/// The item's id; empty counts any item.
		/// </summary>
		public string ItemId;

		public override SFAchievementTriggerType GetTriggerType() {
			return SFAchievementTriggerType.VirtualItemUpdatedTrigger;
		}

		public bool NotifyVirtualItemUpdated(string id, int amount) {
			return Matches(ItemId, id) && AddScore(amount);
		}
	}
}
