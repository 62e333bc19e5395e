using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Loads a level in the background, once: while it loads, the scene's SFProgressBar (where it has
/// one) shows the progress. The loader lives across level loads and tells the callbacks when the
/// level is up, since the caller's coroutine goes with the scene the new level replaces. A finished
/// load is kept until ResetState: a request meanwhile gets its callback at once, without a new load.
/// </summary>
public class SFLevelLoader : SFSingleton<SFLevelLoader>
{
	private AsyncOperation _operation;

	private Action _loaded;

	/// <summary>
	/// Loads level unless a load is under way or finished; loaded runs when the level is up.
	/// reload false: a level that is already the loaded one counts as loaded at once.
	/// </summary>
	public IEnumerator LoadLevelAsync(string level, bool reload, Action loaded)
	{
		bool alreadyUp = _operation == null ? !reload && Application.loadedLevelName == level : _operation.isDone;
		if (alreadyUp)
		{
			if (loaded != null)
			{
				loaded();
			}
			yield break;
		}

		if (_operation == null)
		{
			SFDebug.Log("Loading level " + level);
			_operation = Application.LoadLevelAsync(level);
		}

		_loaded += loaded;
		// Kept here, since ResetState may forget the load before this resumes.
		AsyncOperation operation = _operation;
		SFProgressBar progressBar = FindObjectOfType<SFProgressBar>();
		while (!operation.isDone)
		{
			// The bar takes tenths of a percent.
			if (progressBar != null)
			{
				progressBar.SetProgress(Mathf.RoundToInt(operation.progress * 1000f));
			}
			yield return null;
		}
	}

	private void Update()
	{
		if (_operation != null && _operation.isDone && _loaded != null)
		{
			Action loaded = _loaded;
			_loaded = null;
			loaded();
		}
	}

	/// <summary>
	/// Forgets the finished load, so the next request loads again.
	/// </summary>
	public void ResetState()
	{
		_operation = null;
		_loaded = null;
	}
}
