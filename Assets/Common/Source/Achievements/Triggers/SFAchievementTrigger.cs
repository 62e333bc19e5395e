using System;
using UnityEngine;

namespace Assets.Common.Source.Achievements.Triggers {
	/// <summary>
	/// What a mission counts: a score that grows up to Limit (a count, or seconds); the mission is
	/// complete once the score reaches it. Each Notify method of a trigger returns true when it
	/// changed the score.
	/// </summary>
	[Serializable]
	public abstract class SFAchievementTrigger {
		public int Limit = 1;

		float _score;

		public abstract SFAchievementTriggerType GetTriggerType();

		public int GetLimit() {
			return Limit;
		}

		public float GetScore() {
			return _score;
		}

		public bool IsCompleted() {
			return _score >= Limit;
		}

		/// <summary>
		/// Restores saved progress, or restarts it with 0.
		/// </summary>
		public void SetScore(float score) {
			_score = score;
		}

		/// <summary>
		/// Adds a positive amount, up to the limit; true when the score changed.
		/// </summary>
		protected bool AddScore(float amount) {
			if (amount <= 0f || IsCompleted()) {
				return false;
			}

			_score = Mathf.Min(_score + amount, Limit);
			return true;
		}

		/// <summary>
		/// An empty wanted id matches any item.
		/// </summary>
		protected static bool Matches(string wantedId, string id) {
			return string.IsNullOrEmpty(wantedId) || wantedId == id;
		}
	}
}
