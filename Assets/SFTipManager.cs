using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Soomla;

/// <summary>
/// Chooses at most one pop-up (upgrade tip, rate dialog or offer) after a lost round and tracks
/// which one is open so the close button hides the right panel.
/// </summary>
public class SFTipManager : MonoBehaviour
{
    private enum SFTipType
    {
        None,
        UpgradeTip,
        RateTip,
        OfferTip
    }

    public Animator TipsUI;
    public Animator RateUI;
    public Animator OfferUI;

    // Upgrades
    public SFShopList UpgradeList;
    public SFShopItemElement ShopItemElement;
    public Text UpgradeText;
    public SFShopCategory UpgradesCategory;
    [HideInInspector] public bool ForceFishFryTip;

    private SFShopManager _shopManager;
    private SFSocialManager _socialManager;

    [UsedImplicitly] public AudioSource TipsAudioSource;
    [UsedImplicitly] public AudioSource RateAudioSource;
    [UsedImplicitly] public AudioClip InAudioClip;
    [UsedImplicitly] public AudioClip OutAudioClip;

	private SFTipType _currentTipType = SFTipType.None;

	// ---------------------------------------------------------

	static int MinimumScore = 30;
	static float RateRandomChance = 0.4f;
	static bool GameRated;

	// ---------------------------------------------------------

    private void Start()
    {
		_shopManager = FindObjectOfType<SFShopManager>();
		_socialManager = FindObjectOfType<SFSocialManager>();

		// The rated flag is persisted as a bool string; when the key is absent, the static value
		// stays as it is.
		string valueStr = KeyValueStorage.GetValue("GameRated");
		if (!string.IsNullOrEmpty(valueStr))
		{
			GameRated = bool.Parse(valueStr);
		}
    }

    /// <summary>
    /// Priority order: a forced fish-fry tip, then the rate dialog, then a single roll split
    /// between a tip and an offer.
    /// </summary>
    public void NotifyLoseScreenDisplayed()
    {
		if (ForceFishFryTip)
		{
			DisplayFishFryBuyTip();
		}
		else if (ShowRateDialog())
		{
			DisplayRateDialog();
		}
		else
		{
			// Check if we decide to show a random tip
            float number = UnityEngine.Random.value;
			// One roll covers both bands. With TipRandomChance 0.4 and OfferRandomChance 0.3,
			// values below 0.4 give a tip, 0.4 to 0.7 give an offer, and anything higher shows
			// nothing.
			number -= @global.GetServerParams().TipRandomChance;
			if (number < 0)
			{
				DisplayRandomUpgradeTip();
			}
			else
			{
				number -= @global.GetServerParams().OfferRandomChance;
				if (number < 0)
				{
					DisplayOfferDialog();
				}
			}
		}
    }

	// ---------------------------------------------------------

	private void DisplayFishFryBuyTip()
	{
		SFShopItem shopItem = _shopManager.GetShopItem("fish_shake_pack1");
		DisplayUpgradeTip(shopItem, "Once it bites you, it won't let go unless you fry it to oblivion!".ToUpper());
	}

	// ---------------------------------------------------------

	private bool ShowRateDialog()
	{
		if (GameRated)
		{
			return false;
		}

		// Only offered once the round lasted at least MinimumScore seconds, and then on a
		// RateRandomChance roll.
		return @global.timer >= MinimumScore && UnityEngine.Random.value <= RateRandomChance;
	}

	// ---------------------------------------------------------

	public void OpenAppRatingPage()
	{
		Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.bundleIdentifier);
		
		// The game counts as rated as soon as the store page is opened, so the dialog is not shown
		// again.
		OnGameRated();
	}

	// ---------------------------------------------------------

	private void OnGameRated()
	{
		SFDebug.Log("Player opened the rating page");

		GameRated = true;
		KeyValueStorage.SetValue("GameRated", GameRated.ToString());

	}

	// ---------------------------------------------------------

	private void DisplayRandomUpgradeTip()
	{
		// Get the list of shop items  (exclude locked ones)
		SFShopItem[] shopItems = UpgradesCategory.GetComponentsInChildren<SFShopItem>();

		// Extract one to propose upgrading
		List<SFShopItem> itemsPool = new List<SFShopItem>();
		// Collects, for each upgradable item, the next step the player could buy: the first tier
		// if nothing is owned yet, otherwise the following tier.
		foreach(SFShopItem shopItem in shopItems)
		{
			if (shopItem.ShopItemType != SFShopItem.EShopItemType.Upgradable)
			{
				continue;
			}

			// get owned upgrade
			string currentUpgrade = SFShopManager.GetGoodCurrentUpgrade(shopItem.Id);

			// if none owned, extract first upgrade
			if (string.IsNullOrEmpty(currentUpgrade))
			{
				SFShopItem firstUpgradeItem = _shopManager.GetShopItem(SFShopManager.GetGoodFirstUpgrade(shopItem.Id));
				if (firstUpgradeItem.LockIconSprite != null && firstUpgradeItem.IsLocked())
				{
                    // Ignore locked upgrades
                    continue;
				}

				// Add first upgrade item
				itemsPool.Add(firstUpgradeItem);
			}
			else
			{
				// Get next upgrade
				SFShopItem nextUpgradeItem = _shopManager.GetShopItem(currentUpgrade).NextUpgrade;
				// A null NextUpgrade means the item is fully upgraded, so it adds nothing to the
				// pool.
				if (nextUpgradeItem != null)
				{
					itemsPool.Add(nextUpgradeItem);
				}
			}
		}

        // Random upgrade item
        int index = UnityEngine.Random.Range(0, itemsPool.Count + 1);
		// Range's upper bound is exclusive, so the extra slot at Count picks the fish-fry tip.
		// With an empty pool that tip is always shown.
		if (index == itemsPool.Count)
		{
            DisplayFishFryBuyTip();
		} 
        else
        { 
		    DisplayUpgradeTip(itemsPool[index], "HEY! DID YOU KNOW\nYOU CAN UPGRADE TO:");
        }
	}

	// ---------------------------------------------------------

	private void DisplayUpgradeTip(SFShopItem shopItem, string text)
	{
		UpgradeText.text = text;
		
		// Display the shopItem
		ShopItemElement.SetShopItem(shopItem);
		ShopItemElement.UpdateState();
		ShopItemElement.UpgradeAction = OnUpgradeShopItem;
		ShopItemElement.BuyAction = OnBuyShopItem;
        
		// Show and animate the tip
		TipsUI.gameObject.SetActive(true);
		ShopItemElement.GetComponent<Animator>().SetBool("IsExpanded", true);

		// Turning on Visible a moment after activating the object lets the animator start from its
		// hidden state.
		SFTimerManager.GetInstance().AddTimer(0.1f, () => {
			TipsUI.SetBool("Visible", true);
		}, false);

		// Play sound
		if (TipsAudioSource != null)
		{
			TipsAudioSource.clip = InAudioClip;
			TipsAudioSource.Play();
		}

		_currentTipType = SFTipType.UpgradeTip;
	}

	private void DisplayRateDialog()
	{
		RateUI.gameObject.SetActive(true);

		SFTimerManager.GetInstance().AddTimer(0.1f, () => RateUI.SetBool("Visible", true), false);

        // Play sound
        if (RateAudioSource != null)
        {
            RateAudioSource.clip = InAudioClip;
            RateAudioSource.Play();
        }

		_currentTipType = SFTipType.RateTip;
	}

	private void DisplayOfferDialog()
	{
		OfferUI.gameObject.SetActive(true);

		SFOfferElement offerElement = OfferUI.GetComponentInChildren<SFOfferElement>();
		SFOfferManager offerWallManager = FindObjectOfType<SFOfferManager>();
		List<SFOffer> validOffers = offerWallManager.Offers;

		// - No valid offers; abort
		if (validOffers.Count == 0)
		{
			// OfferUI was only activated so its offer element could be found.
			OfferUI.gameObject.SetActive(false);
			return;
		}

		SFOffer offer = validOffers[UnityEngine.Random.Range(0, validOffers.Count)];
		offerElement.SetOffer(offer);

		// make sure the animator is positioned in the center of the screen
		offerElement.GetComponent<Animator>().SetBool("IsExpanded", true);

		// setup button callback
		offerElement.ClickHandler = OnOfferClicked;

		// delayed action to fade in alpha
		SFTimerManager.GetInstance().AddTimer(0.1f, () => OfferUI.SetBool("Visible", true), false);

		// Play sound
		if (TipsAudioSource != null)
		{
			TipsAudioSource.clip = InAudioClip;
			TipsAudioSource.Play();
		}

		_currentTipType = SFTipType.OfferTip;
	}

	public void OnOfferClicked(SFOfferElement offerElement)
	{
		Button button = offerElement.GetComponentInChildren<Button>();
		// Disabled until the offer URL resolves, which stops repeated clicks; OnUrlResolved
		// enables it again.
		button.interactable = false;

		SFOfferManager offerManager = FindObjectOfType<SFOfferManager>();
		offerManager.UrlResolvedHandler = OnUrlResolved;
		offerManager.ClickOffer(offerElement.GetOffer());
	}

	public void OnUrlResolved(bool success)
	{
		SFOfferElement offerElement = OfferUI.GetComponentInChildren<SFOfferElement>();
		Button button = offerElement.GetComponentInChildren<Button>();
		button.interactable = true;

        HideOfferDialog();
	}

	public void OnRateButtonClicked()
	{
		OpenAppRatingPage();

		OnCloseButtonClicked();
	}
	// ---------------------------------------------------------

	private bool OnBuyShopItem(SFShopItem shopItem)
	{
		// Forward request to shop item list
		bool success = UpgradeList.OnBuyShopItem(shopItem);
		if (success)
		{
			SFScreenSelection screenSelection = FindObjectOfType<SFScreenSelection>();
			// After a successful purchase, the message box's OK hides the tip.
			screenSelection.GenericMessageBoxOkHandler = HideUpgradeTip;
			screenSelection.ShowGenericMessageBox("Purchase Succesful!", false, false);
		}

		return success;
	}

	// ---------------------------------------------------------

	private bool OnUpgradeShopItem(SFShopItem shopItem)
	{
		// Forward request to shop item list
		bool success = UpgradeList.OnUpgradeShopItem(shopItem);
		if (success)
		{
			SFScreenSelection screenSelection = FindObjectOfType<SFScreenSelection>();
			screenSelection.GenericMessageBoxOkHandler = HideUpgradeTip;
			screenSelection.ShowGenericMessageBox("Upgrade Succesful!", false, false);
		}

		return success;
	}

	// ---------------------------------------------------------

	public void OnCloseButtonClicked()
	{
		if (_currentTipType == SFTipType.UpgradeTip)
		{
			HideUpgradeTip(true);
		}
		else if (_currentTipType == SFTipType.RateTip)
		{
			HideRateDialog();
		}
		else if (_currentTipType == SFTipType.OfferTip)
		{
			HideOfferDialog();
		}
	}

	// ---------------------------------------------------------

	private void HideUpgradeTip(bool ok)
	{
        // Check if the object has changed in the meanwile ( a level change )
        if (this == null)
        {
            return;
        }

		// Cleared first so a second close does nothing to a panel that is already hidden.
		_currentTipType = SFTipType.None;

		// This visibility var is to keep album elements in sync
		TipsUI.SetBool("Visible", false);
		
		// After some time, disable the whole tip UI to stop it from overlapping the main menu UI
		SFTimerManager.GetInstance().AddTimer(0.9f, () => { TipsUI.gameObject.SetActive(false); }, false);

		// Play sound
		if (TipsAudioSource != null)
		{
			TipsAudioSource.clip = OutAudioClip;
			TipsAudioSource.Play();
		}
	}

	private void HideRateDialog()
	{
		_currentTipType = SFTipType.None;

		// This visibility var is to keep album elements in sync
		RateUI.SetBool("Visible", false);
		
		// After some time, disable the whole tip UI to stop it from overlapping the main menu UI
		SFTimerManager.GetInstance().AddTimer(0.9f, () => { RateUI.gameObject.SetActive(false); }, false);

        // Play sound
        if (RateAudioSource != null)
        {
            RateAudioSource.clip = OutAudioClip;
            RateAudioSource.Play();
        }
    }

	private void HideOfferDialog()
	{
		_currentTipType = SFTipType.None;

		// This visibility var is to keep album elements in sync
		OfferUI.SetBool("Visible", false);

		// After some time, disable the whole tip UI to stop it from overlapping the main menu UI
		SFTimerManager.GetInstance().AddTimer(0.9f, () => { OfferUI.gameObject.SetActive(false); }, false);

		// Play sound
		if (TipsAudioSource != null)
		{
			TipsAudioSource.clip = OutAudioClip;
			TipsAudioSource.Play();
		}
	}
}
