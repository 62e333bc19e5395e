using System;
using Assets.Common.Source.Achievements.Triggers;
using UnityEngine;

namespace Assets.Common.Source.Achievements {
	/// <summary>
	/// One mission, as scene data of SFAchievementsConfiguration: what it says, its icon, what it
	/// counts (Trigger) and what completing it gives (Reward, or none).
	/// </summary>
	[Serializable]
	public class SFAchievement {
		public string Id;
		public string Description;
		public Sprite Image;
		public SFAchievementTrigger Trigger;
		public SFAchievementReward Reward;

		/// <summary>
		/// The progress restarts each round (level reload) instead of adding up across rounds.
		/// </summary>
		public bool ResetsOnReload;

		public string GetId() {
			return Id;
		}

		public string GetDescription() {
			return Description;
		}

		public Sprite GetImage() {
			return Image;
		}

		/// <summary>
		/// The score out of the limit, e.g. "3/10".
		/// </summary>
		public string GetProgression() {
			return (int)Trigger.GetScore() + "/" + Trigger.GetLimit();
		}

		public SFAchievementReward GetReward() {
			return Reward;
		}

		public SFAchievementTrigger GetTrigger() {
			return Trigger;
		}

		public bool IsCompleted() {
			return Trigger.IsCompleted();
		}

		public bool ResetOnReload() {
			return ResetsOnReload;
		}
	}

	/// <summary>
	/// Quantity of a virtual item (a currency or a good) given for a completed mission.
	/// </summary>
	[Serializable]
	public class SFAchievementReward {
		public string VirtualItemId;
		public int Quantity;

		public string GetVirtualItemId() {
			return VirtualItemId;
		}

		public int GetQuantity() {
			return Quantity;
		}
	}
}
