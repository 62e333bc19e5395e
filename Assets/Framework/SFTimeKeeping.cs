using System;
using UnityEngine;

/// <summary>
/// Tells listeners whether the game is running: a round runs from the first swing (SetPaused(false))
/// to the lose screen (SetPaused(true)), and the pause screen stops and resumes it. It lives with its
/// scene, so a level's listeners go with the level.
/// </summary>
public class SFTimeKeeping : MonoBehaviour
{
	private static SFTimeKeeping _instance;

	private Action<bool> _onGameStateChanged;

	public static SFTimeKeeping GetInstance()
	{
		// A destroyed instance (the level was replaced) compares equal to null.
		if (_instance == null)
		{
			_instance = FindObjectOfType<SFTimeKeeping>();
			if (_instance == null)
			{
				_instance = new GameObject("SFTimeKeeping").AddComponent<SFTimeKeeping>();
			}
		}

		return _instance;
	}

	/// <summary>
	/// Pausing stops the game; the listeners hear running = !paused. Time scale is left as it is.
	/// </summary>
	public void SetPaused(bool paused)
	{
		NotifyGameStateChanged(!paused);
	}

	public void NotifyGameStateChanged(bool running)
	{
		if (_onGameStateChanged != null)
		{
			_onGameStateChanged(running);
		}
	}

	public void AddOnGameStateChangedHandler(Action<bool> handler)
	{
		_onGameStateChanged += handler;
	}
}
