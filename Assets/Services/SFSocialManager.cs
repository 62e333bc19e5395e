using System;
using GooglePlayGames;
using Soomla;
using Soomla.Profile;
using UnityEngine;

/// <summary>
/// Facebook and Twitter posting through Soomla Profile (logging in first when needed), and the
/// Google Play Games leaderboard calls.
/// </summary>
public class SFSocialManager : MonoBehaviour
{
	/// <summary>
	/// Told whether a Facebook login started by PostStory succeeded.
	/// </summary>
	public Action<bool> FacebookLoggedInHandler;

	/// <summary>
	/// Told whether a Twitter login started by PostStory succeeded.
	/// </summary>
	public Action<bool> TwitterLoggedInHandler;

	public static bool IsLoggedInFacebook()
	{
		return SoomlaProfile.IsLoggedIn(Provider.FACEBOOK);
	}

	public static bool IsLoggedInTwitter()
	{
		return SoomlaProfile.IsLoggedIn(Provider.TWITTER);
	}

	/// <summary>
	/// Posts the story. When not logged in, logs in first and tells the provider's handler how the
	/// login went; a failed login posts nothing.
	/// </summary>
	public void PostStory(Provider provider, string message, string name, string caption, string description, string link, string pictureUrl, Reward reward)
	{
		if (!SoomlaProfile.IsLoggedIn(provider))
		{
			bool success = SoomlaProfile.Login(provider);
			Action<bool> handler = provider == Provider.FACEBOOK ? FacebookLoggedInHandler : TwitterLoggedInHandler;
			if (handler != null)
			{
				handler(success);
			}

			if (!success)
			{
				SFDebug.LogWarning(provider + " login failed; story not posted");
				return;
			}
		}

		SoomlaProfile.UpdateStory(provider, message, name, caption, description, link, pictureUrl, reward);
	}

	public void SetDefaultLeaderBoardUI(string leaderBoardId)
	{
		PlayGamesPlatform.SetDefaultLeaderboardForUI(leaderBoardId);
	}

	public void PostScore(long score, string leaderBoardId)
	{
		PlayGamesPlatform.ReportScore(score, leaderBoardId);
	}

	public void ShowLeaderBoardUI()
	{
		PlayGamesPlatform.ShowLeaderboardUI();
	}
}
