using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Offers to install other apps for coins. A clicked offer whose app the device then has is
/// rewarded once; clicked and rewarded states last (PlayerPrefs). Rewarded offers leave Offers.
/// </summary>
public class SFOfferManager : MonoBehaviour
{
	/// <summary>
	/// The offers still to be earned (scene data).
	/// </summary>
	public List<SFOffer> Offers = new List<SFOffer>();

	/// <summary>
	/// While set, CheckForInstalledOffers does nothing (the lose screen leaves offers to its tips).
	/// </summary>
	[HideInInspector] public bool SkipOfferCheck;

	/// <summary>
	/// Shows a message to the player (set by SFScreenSelection to its message box).
	/// </summary>
	public Action<string> ShowMessageBox;

	/// <summary>
	/// Told once, after the next ClickOffer, whether the offer's URL could be opened.
	/// </summary>
	public Action<bool> UrlResolvedHandler;

	private void Start()
	{
		Offers.RemoveAll(IsRewarded);
	}

	/// <summary>
	/// Opens the offer's URL and remembers the click.
	/// </summary>
	public void ClickOffer(SFOffer offer)
	{
		bool resolved = !string.IsNullOrEmpty(offer.Url);
		if (resolved)
		{
			PlayerPrefs.SetInt(ClickedKey(offer), 1);
			SFDebug.Log("Opening offer " + offer.Id + ": " + offer.Url);
			Application.OpenURL(offer.Url);
		}
		else
		{
			SFDebug.LogWarning("Offer " + offer.Id + " has no URL");
		}

		Action<bool> handler = UrlResolvedHandler;
		UrlResolvedHandler = null;
		if (handler != null)
		{
			handler(resolved);
		}
	}

	/// <summary>
	/// Rewards the clicked offers whose apps are now installed; packageName limits the check to that
	/// offer, empty checks them all. Does nothing while SkipOfferCheck is set.
	/// </summary>
	public void CheckForInstalledOffers(string packageName)
	{
		if (SkipOfferCheck)
		{
			return;
		}

		SFShopManager shopManager = FindObjectOfType<SFShopManager>();
		if (shopManager == null)
		{
			SFDebug.LogError("No shop to give offer coins to");
			return;
		}

		int coins = 0;
		List<string> titles = new List<string>();
		foreach (SFOffer offer in Offers.ToArray())
		{
			bool checkIt = string.IsNullOrEmpty(packageName) || offer.Id == packageName;
			if (!checkIt || IsRewarded(offer) || PlayerPrefs.GetInt(ClickedKey(offer)) != 1 || !InstalledApps.IsInstalled(offer.Id))
			{
				continue;
			}

			PlayerPrefs.SetInt(RewardedKey(offer), 1);
			Offers.Remove(offer);
			coins += offer.RewardCoins;
			titles.Add(offer.Title);
		}

		if (titles.Count == 0)
		{
			return;
		}

		shopManager.AddCoins(coins, false);
		string message = "You earned " + coins + " coins for installing " + string.Join(", ", titles.ToArray()) + "!";
		SFDebug.Log(message);
		if (ShowMessageBox != null)
		{
			ShowMessageBox(message);
		}
	}

	private static bool IsRewarded(SFOffer offer)
	{
		return PlayerPrefs.GetInt(RewardedKey(offer)) == 1;
	}

	private static string ClickedKey(SFOffer offer)
	{
		return "OfferClicked_" + offer.Id;
	}

	private static string RewardedKey(SFOffer offer)
	{
		return "OfferRewarded_" + offer.Id;
	}
}
