/*
 * Tests for the dialogs shown after losing a round. Each test starts in the game scene and loses.
 * Because the tip shown is picked at random, ShowUntil keeps asking for tips and closing the wrong
 * ones until the wanted dialog is up.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The tips after a loss: the rate dialog, the random upgrade tip and the offer dialog.
/// </summary>
public class TipTests
{
	private static SFTipManager LostRound()
	{
		Play.Install();
		Play.Do(Play.Game);
		Play.Lose();
		@global.timer = 40;
		return Play.Find<SFTipManager>();
	}

	/// <summary>
	/// Shows the tips after losing until the dialog is up (the choice is random), then lets it
	/// come in.
	/// </summary>
	private static bool ShowUntil(SFTipManager tips, Animator dialog)
	{
		// It tries at most 50 times. A false result means the dialog never came up, which the rate
		// test uses to show that it is not offered again.
		for (int i = 0; i < 50 && !dialog.gameObject.activeSelf; i++)
		{
			tips.NotifyLoseScreenDisplayed();
			if (!dialog.gameObject.activeSelf)
			{
				// A different dialog came up, so it is closed and given a second to go before the
				// next try.
				tips.OnCloseButtonClicked();
				Play.Do("run 1");
			}
		}
		// This gives the dialog time to animate in.
		Play.Do("run 0.2");
		return dialog.gameObject.activeSelf;
	}

	[Fact]
	public void RateDialogOpensTheStorePageAndIsNotOfferedAgain()
	{
		SFTipManager tips = LostRound();
		Assert.True(ShowUntil(tips, tips.RateUI));
		string log = Play.Do("click RateButton", "run 1");

		Assert.Contains("Application.OpenURL: https://play.google.com/store/apps/details?id=", log);
		Assert.False(tips.RateUI.gameObject.activeSelf);
		// The rating is stored as "True" under GameRated. After that, 50 tries never bring the
		// rate dialog back.
		Assert.Equal("True", Soomla.KeyValueStorage.GetValue("GameRated"));
		Assert.False(ShowUntil(tips, tips.RateUI));
	}

	[Fact]
	public void UpgradeTipUpgradesFromItAndCloses()
	{
		SFTipManager tips = LostRound();
		Soomla.Store.StoreInventory.GiveItem("coins", 1000);
		Assert.True(ShowUntil(tips, tips.TipsUI));
		// The tip's content is random too, so other tips are closed until the upgrade text
		// appears.
		while (tips.UpgradeText.text != "HEY! DID YOU KNOW\nYOU CAN UPGRADE TO:")
		{
			Play.Do("click TipCloseButton", "run 1");
			Assert.True(ShowUntil(tips, tips.TipsUI));
		}
		int coins = SFShopManager.GetItemBalance("coins");

		// Upgrading pops a message box that must be clicked away. The balance then drops by
		// exactly 100.
		string log = Play.Do("click TipUpgradeButton", "show", "click GenericMessageBox", "run 1");
		Assert.Contains("Message=Upgrade Succesful!", log);
		Assert.Equal(coins - 100, SFShopManager.GetItemBalance("coins"));
		Assert.False(tips.TipsUI.gameObject.activeSelf);
	}

	[Fact]
	public void OfferDialogOpensTheOfferAndHides()
	{
		SFTipManager tips = LostRound();
		Assert.True(ShowUntil(tips, tips.OfferUI));
		string log = Play.Do("click TipOfferButton");

		Assert.Contains("Application.OpenURL: https://apps.example/", log);
		// Clicking the offer clears Visible so the dialog starts hiding, while the button stays
		// interactable. After a second the dialog is inactive.
		Assert.False(tips.OfferUI.GetBool("Visible"));
		Assert.True(Play.Object("TipOfferButton").GetComponent<UnityEngine.UI.Button>().interactable);
		Play.Do("run 1");
		Assert.False(tips.OfferUI.gameObject.activeSelf);
	}
}
