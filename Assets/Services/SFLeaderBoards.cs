using System;
using GooglePlayGames;
using UnityEngine;

/// <summary>
/// The game's leaderboard on Google Play Games: shows it with the best time posted, and answers the
/// player's rank. Times are posted in whole milliseconds to global.GetServerParams().LeaderBoardId.
/// </summary>
public class SFLeaderBoards : MonoBehaviour
{
	/// <summary>
	/// Shows a message to the player (set by SFScreenSelection to its message box).
	/// </summary>
	public Action<string> ShowMessageCallback;

	/// <summary>
	/// Signs in, posts the best time and shows the board. A failed sign-in goes to the message box.
	/// </summary>
	public void Show(float bestTime)
	{
		if (!PlayGamesPlatform.SignIn())
		{
			if (ShowMessageCallback != null)
			{
				ShowMessageCallback("Google Play Games login failed. Check your connection and try again.");
			}

			return;
		}

		string board = PostBestTime(bestTime);
		PlayGamesPlatform.SetDefaultLeaderboardForUI(board);
		PlayGamesPlatform.ShowLeaderboardUI();
	}

	/// <summary>
	/// Signs in, posts the best time and calls back with (signed in, rank or -1 when unknown,
	/// players on the board, player on the board).
	/// </summary>
	public void RequestRank(float best, Action<bool, int, int, bool> callback)
	{
		if (!PlayGamesPlatform.SignIn())
		{
			callback(false, -1, 0, false);
			return;
		}

		int count;
		int rank = PlayGamesPlatform.GetRank(PostBestTime(best), out count);
		callback(true, rank, count, rank != -1);
	}

	/// <summary>
	/// Posts the time when there is one (a best time of 0 means none yet); returns the board id.
	/// </summary>
	private string PostBestTime(float bestTime)
	{
		string board = global.GetServerParams().LeaderBoardId;
		if (bestTime > 0f)
		{
			// e.g. a best time of 12.345 s posts 12345.
			PlayGamesPlatform.ReportScore((long)(bestTime * 1000.0f), board);
		}

		return board;
	}
}
