using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Common.Source.Achievements {
	/// <summary>
	/// Runs the missions of the scene's SFAchievementsConfiguration: at most the maximum are active;
	/// a completed one waits as pending until the round is over (OnGameOver), then the next missions
	/// take the free slots. Each mission's state and progress are kept in PlayerPrefs, so they last
	/// across runs.
	/// </summary>
	public class SFAchievementsManager : SFSingleton<SFAchievementsManager> {
		const int Queued = 0, Active = 1, Pending = 2, Done = 3;
		const string AllCompletedKey = "Achievements_AllCompleted";

		/// <summary>
		/// Runs on each progress change that subclasses report; set by AwakeManager to save the
		/// progress, listeners may add theirs.
		/// </summary>
		public Action<SFAchievement> OnAchievementUpdatedAction;

		SFAchievement[] _all = new SFAchievement[0];
		readonly List<SFAchievement> _queued = new List<SFAchievement>();
		readonly List<SFAchievement> _active = new List<SFAchievement>();
		readonly List<SFAchievement> _pending = new List<SFAchievement>();
		bool _allowActivationBeforeAllCompletion;
		int _maxActiveAchievements;
		bool _requeueAchievements;
		Action _allCompletedHandler;
		Action<SFAchievement> _completedHandler;

		/// <summary>
		/// Takes the settings and the missions of the scene's configuration (each level load brings a
		/// new one) with their saved state, and fills the free slots.
		/// </summary>
		public void AwakeManager(bool allowActivationBeforeAllCompletion, int maxActiveAchievements, bool requeueAchievements) {
			_allowActivationBeforeAllCompletion = allowActivationBeforeAllCompletion;
			_maxActiveAchievements = maxActiveAchievements;
			_requeueAchievements = requeueAchievements;
			OnAchievementUpdatedAction = SaveProgress;

			SFAchievementsConfiguration configuration = FindObjectOfType<SFAchievementsConfiguration>();
			_all = configuration != null ? configuration.Achievements : new SFAchievement[0];
			_queued.Clear();
			_active.Clear();
			_pending.Clear();
			foreach (SFAchievement achievement in _all) {
				achievement.GetTrigger().SetScore(achievement.ResetOnReload() ? 0f : PlayerPrefs.GetFloat(ScoreKey(achievement), 0f));
				int state = PlayerPrefs.GetInt(StateKey(achievement), Queued);
				if (state != Done) {
					(state == Active ? _active : state == Pending ? _pending : _queued).Add(achievement);
				}
			}

			FillFreeSlots();
		}

		/// <summary>
		/// The active missions with that trigger, or null when there are none. A copy, so a mission
		/// may complete while the caller goes through it.
		/// </summary>
		protected List<SFAchievement> GetAchievements(SFAchievementTriggerType triggerType) {
			List<SFAchievement> achievements = _active.FindAll(a => a.GetTrigger().GetTriggerType() == triggerType);
			return achievements.Count > 0 ? achievements : null;
		}

		/// <summary>
		/// An active mission that is complete becomes pending until the round is over.
		/// </summary>
		protected void OnAchievementCompleted(SFAchievement achievement) {
			if (!_active.Remove(achievement)) {
				return;
			}

			_pending.Add(achievement);
			SetState(achievement, Pending);
			SaveProgress(achievement);
			SFDebug.Log("Mission completed: " + achievement.GetId());
			if (_completedHandler != null) {
				_completedHandler(achievement);
			}
		}

		public List<SFAchievement> GetActiveAchievements() {
			return new List<SFAchievement>(_active);
		}

		public List<SFAchievement> GetPendingCompletedAchievements() {
			return new List<SFAchievement>(_pending);
		}

		public int GetMaxNumberOfActiveAchievements() {
			return _maxActiveAchievements;
		}

		/// <summary>
		/// The round is over (the rewards of the pending missions have been given): they are done,
		/// and the next missions take the free slots. When none is left, the all-completed handler
		/// runs (once ever), and with requeueing every mission starts over.
		/// </summary>
		public void OnGameOver() {
			foreach (SFAchievement achievement in _pending) {
				SetState(achievement, Done);
			}

			_pending.Clear();
			FillFreeSlots();
			if (_active.Count > 0 || _queued.Count > 0) {
				return;
			}

			if (PlayerPrefs.GetInt(AllCompletedKey, 0) == 0) {
				PlayerPrefs.SetInt(AllCompletedKey, 1);
				SFDebug.Log("All missions completed.");
				if (_allCompletedHandler != null) {
					_allCompletedHandler();
				}
			}

			if (_requeueAchievements) {
				foreach (SFAchievement achievement in _all) {
					achievement.GetTrigger().SetScore(0f);
					SaveProgress(achievement);
					SetState(achievement, Queued);
					_queued.Add(achievement);
				}

				FillFreeSlots();
			}
		}

		/// <summary>
		/// A new round: the missions that count per round start again from zero.
		/// </summary>
		public void OnLevelReloaded() {
			foreach (SFAchievement achievement in _active) {
				if (achievement.ResetOnReload()) {
					achievement.GetTrigger().SetScore(0f);
				}
			}
		}

		public void SetAllAchievementsCompletedHandler(Action handler) {
			_allCompletedHandler = handler;
		}

		public void addAchievementCompletedHandler(Action<SFAchievement> handler) {
			_completedHandler += handler;
		}

		void FillFreeSlots() {
			if (!_allowActivationBeforeAllCompletion && _active.Count > 0) {
				return;
			}

			while (_queued.Count > 0 && _active.Count + _pending.Count < _maxActiveAchievements) {
				SFAchievement achievement = _queued[0];
				_queued.RemoveAt(0);
				_active.Add(achievement);
				SetState(achievement, Active);
				SFDebug.Log("Mission activated: " + achievement.GetId() + " - " + achievement.GetDescription());
			}
		}

		/// <summary>
		/// Per-round progress is not saved: it starts from zero each round.
		/// </summary>
		void SaveProgress(SFAchievement achievement) {
			if (!achievement.ResetOnReload()) {
				PlayerPrefs.SetFloat(ScoreKey(achievement), achievement.GetTrigger().GetScore());
			}
		}

		static void SetState(SFAchievement achievement, int state) {
			PlayerPrefs.SetInt(StateKey(achievement), state);
		}

		static string StateKey(SFAchievement achievement) {
			return "Achievement_State_" + achievement.GetId();
		}

		static string ScoreKey(SFAchievement achievement) {
			return "Achievement_Score_" + achievement.GetId();
		}
	}
}
