using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs delayed calls (timers) and value animations (animators) from its Update. GetInstance() gives
/// the shared one, kept across level loads; an object may also add its own to itself.
/// </summary>
public class SFTimerManager : MonoBehaviour
{
	private static SFTimerManager _instance;

	private readonly List<Entry> _entries = new List<Entry>();

	public static SFTimerManager GetInstance()
	{
		// A destroyed instance compares equal to null, so a new one is made.
		if (_instance == null)
		{
			GameObject timerObject = new GameObject("(singleton) SFTimerManager");
			_instance = timerObject.AddComponent<SFTimerManager>();
			DontDestroyOnLoad(timerObject);
		}

		return _instance;
	}

	/// <summary>
	/// Calls callback once, delay seconds from now: game time, or real time when ignoreTimeScale
	/// (so it also runs while the game is paused at time scale 0).
	/// </summary>
	public void AddTimer(float delay, Action callback, bool ignoreTimeScale = false)
	{
		_entries.Add(new Entry { Delay = delay, Finished = callback, IgnoreTimeScale = ignoreTimeScale });
	}

	/// <summary>
	/// After delay, calls update every frame with a value going linearly from from to to over
	/// duration seconds; the last call gets exactly to. group tags the animator (callers use
	/// "default"); ignoreTimeScale as for AddTimer.
	/// </summary>
	public void AddAnimator(float from, float to, float duration, Action<float> update, float delay = 0f, string group = "default", bool ignoreTimeScale = false)
	{
		_entries.Add(new Entry { From = from, To = to, Duration = duration, Update = update, Delay = delay, IgnoreTimeScale = ignoreTimeScale });
	}

	private void Update()
	{
		// A copy, since callbacks may add entries.
		foreach (Entry entry in _entries.ToArray())
		{
			entry.Elapsed += entry.IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
			if (entry.Elapsed < entry.Delay)
			{
				continue;
			}

			float progress = entry.Duration > 0f ? Mathf.Clamp01((entry.Elapsed - entry.Delay) / entry.Duration) : 1f;
			// Removed before the last calls, so a callback that throws does not run again.
			if (progress >= 1f)
			{
				_entries.Remove(entry);
			}

			if (entry.Update != null)
			{
				entry.Update(progress >= 1f ? entry.To : Mathf.Lerp(entry.From, entry.To, progress));
			}

			if (progress >= 1f && entry.Finished != null)
			{
				entry.Finished();
			}
		}
	}

	private class Entry
	{
		public float From;
		public float To;
		public float Duration;
		public float Delay;
		public float Elapsed;
		public bool IgnoreTimeScale;
		public Action<float> Update;
		public Action Finished;
	}
}
