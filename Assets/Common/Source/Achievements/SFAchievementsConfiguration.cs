using UnityEngine;

namespace Assets.Common.Source.Achievements {
	/// <summary>
	/// The missions as scene data, in the order they are offered, and how the manager runs them.
	/// Subclasses hand the settings to the manager in Awake, so the fields must hold their values
	/// before the object wakes (as scene loading does; in code, fill them while the object is inactive).
	/// </summary>
	public class SFAchievementsConfiguration : MonoBehaviour {
		/// <summary>
		/// True: a free slot takes the next mission at the end of a round even while other missions
		/// are still active. False: new missions come only once every active one is completed.
		/// </summary>
		public bool AllowActivationBeforeAllCompletion = true;

		/// <summary>
		/// How many missions are active (or completed and pending) at once.
		/// </summary>
		public int MaxActiveAchievements = 3;

		/// <summary>
		/// Once every mission is completed, they all start over.
		/// </summary>
		public bool RequeueAchievements;

		public SFAchievement[] Achievements = new SFAchievement[0];
	}
}
