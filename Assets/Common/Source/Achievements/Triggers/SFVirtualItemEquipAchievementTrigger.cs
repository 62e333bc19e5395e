using System;

namespace Assets.Common.Source.Achievements.Triggers {
	/// <summary>
	/// Start a round wearing an item.
	/// </summary>
	[Serializable]
	public class SFVirtualItemEquipAchievementTrigger : SFAchievementTrigger {
		/// <summary>
		/// The worn item's object name (without "(Clone)").
		/// </summary>
		public string ItemName;

		public override SFAchievementTriggerType GetTriggerType() {
			return SFAchievementTriggerType.VirtualItemEquipTrigger;
		}

		public bool NotifyVirtualItemEquiped(string[] names) {
			return names != null && Array.IndexOf(names, ItemName) >= 0 && AddScore(1f);
		}
	}
}
