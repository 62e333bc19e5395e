/*
 * Plays rounds against the platform services and checks the lose-screen rank, social logins, offer
 * rewards and server registration. Failure switches and the current culture are changed inside
 * try/finally, so they are put back even when an assertion fails.
 */
using System.Globalization;
using System.IO;
using GooglePlayGames;
using Soomla.Profile;
using Soomla.Store;
using UnityEngine;
using Xunit;

/// <summary>
/// Leaderboard ranks, social logins, offer rewards and the game server's registration.
/// </summary>
public class ServiceTests
{
	[Fact]
	public void RankComesFromTheReportedScoresAndFailedSignInShowsADash()
	{
		Play.Install();
		// The file's scores of 900000 and 1000 sit above and below this round's, so the rank is 2.
		File.WriteAllLines(Path.Combine(Play.Folder, "Leaderboards.txt"), new[] { "LEADERBOARD_ID_PLACEHOLDER\trival\t900000", "LEADERBOARD_ID_PLACEHOLDER\tnewbie\t1000" });
		Play.Do(Play.Game);
		Play.Lose();
		Assert.Equal("2", Play.Find<scr_loseUI>().RankText.text);

		// With sign-in failing, the rank reads "-" and the leaderboard button is off after a loss;
		// at the title the same button shows the failure message.
		PlayGamesPlatform.SignInFails = true;
		try
		{
			Play.Restart();
			Play.Do(Play.Game);
			Play.Lose();
			Assert.Equal("-", Play.Find<scr_loseUI>().RankText.text);
			Assert.False(Play.Find<scr_loseUI>().LeaderBoardsButton.interactable);
			Play.Restart();
			Play.Do(Play.Title);
			Assert.Contains("Message=Google Play Games login failed", Play.Do("click LeaderBoardsButton", "show"));
		}
		finally
		{
			PlayGamesPlatform.SignInFails = false;
		}
	}

	[Fact]
	public void FailedLoginPostsNothingShowsTheMessageAndGivesTheButtonBack()
	{
		Play.Install();
		Play.Do(Play.Game);
		Play.Lose();
		// A failed Facebook login posts nothing, shows the message, makes the button interactable
		// again and leaves no login in place.
		SoomlaProfile.LoginFails = true;
		string log;
		try
		{
			log = Play.Do("event LoseScreen 1", "click FacebookButton", "show");
		}
		finally
		{
			SoomlaProfile.LoginFails = false;
		}
		Assert.DoesNotContain("story posted", log);
		Assert.Contains("Message=Facebook login failed", log);
		Assert.True(Play.Find<SFScreenSelection>().FacebookButton.interactable);
		Assert.False(SFSocialManager.IsLoggedInFacebook());
	}

	[Fact]
	public void OfferIsRewardedOnceAfterItsClickAndNotWhileTheCheckIsSkipped()
	{
		Play.Install();
		Play.Do(Play.Title);
		SFOfferManager offers = Play.Find<SFOfferManager>();
		SFOffer puzzle = offers.Offers[0], racer = offers.Offers[1];
		// Both apps are installed but only the puzzle offer is clicked. While the check is skipped
		// nothing is paid. Two checks then pay the puzzle reward once, and after a relaunch only
		// the unclicked offer remains.
		InstalledApps.Install(puzzle.Id);
		InstalledApps.Install(racer.Id);
		offers.ClickOffer(puzzle);

		offers.SkipOfferCheck = true;
		offers.CheckForInstalledOffers(string.Empty);
		Assert.Equal(0, StoreInventory.GetItemBalance("coins"));
		offers.SkipOfferCheck = false;
		offers.CheckForInstalledOffers(string.Empty);
		offers.CheckForInstalledOffers(string.Empty);
		Assert.Equal(puzzle.RewardCoins, StoreInventory.GetItemBalance("coins"));

		Play.Restart();
		Play.Do(Play.Title);
		Assert.Equal(new[] { racer.Id }, Play.Find<SFOfferManager>().Offers.ConvertAll(o => o.Id));
	}

	[Fact]
	public void RegistrationCompletesOnceTheServerTellsTheCountry()
	{
		Play.Install();
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			// With the invariant culture the request leaves registration open; from pt-BR it
			// completes and stores the country BR.
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			SFCyvaFenServer.GetInstance().SendCountryRequest();
			Assert.False(SFCyvaFenServer.GetInstance().IsRegistrationCompleted());
			CultureInfo.CurrentCulture = new CultureInfo("pt-BR");
			SFCyvaFenServer.GetInstance().SendCountryRequest();
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
		Assert.True(SFCyvaFenServer.GetInstance().IsRegistrationCompleted());
		Assert.Equal("BR", PlayerPrefs.GetString("ServerCountry"));
	}
}
