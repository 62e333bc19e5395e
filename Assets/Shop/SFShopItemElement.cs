using System;
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row showing one shop item: name, icon, price and level, with buy, upgrade and equip buttons.
/// Buy and upgrade go through BuyAction/UpgradeAction, set by whoever shows the row; equip toggles
/// the item in the store. It hooks its buttons to its handlers itself when it starts.
/// </summary>
public class SFShopItemElement : MonoBehaviour
{
	public Text NameText;

	/// <summary>
	/// Price of what a click buys: the item, or the next upgrade level ("MAX" after the last).
	/// </summary>
	public Text PriceText;

	/// <summary>
	/// "level/levels" for upgrades, empty for other items.
	/// </summary>
	public Text LevelText;

	/// <summary>
	/// The item's icon, or the lock icon while what a click buys is locked.
	/// </summary>
	public Image IconImage;

	/// <summary>
	/// Shown for items other than upgrades, unless an equippable one is owned.
	/// </summary>
	public Button BuyButton;

	/// <summary>
	/// Shown for upgrades.
	/// </summary>
	public Button UpgradeButton;

	/// <summary>
	/// Shown for owned equippable items.
	/// </summary>
	public Button EquipButton;

	/// <summary>
	/// The equip button's caption: "EQUIP" or "UNEQUIP".
	/// </summary>
	public Text EquipText;

	/// <summary>
	/// Runs on the buy button with the shown item; true when it was bought.
	/// </summary>
	public Func<SFShopItem, bool> BuyAction;

	/// <summary>
	/// Runs on the upgrade button with the shown item; true when it was upgraded.
	/// </summary>
	public Func<SFShopItem, bool> UpgradeAction;

	private SFShopItem _shopItem;

	private void Start()
	{
		if (BuyButton != null)
		{
			BuyButton.onClick.AddListener(OnBuyButtonClicked);
		}
		if (UpgradeButton != null)
		{
			UpgradeButton.onClick.AddListener(OnUpgradeButtonClicked);
		}
		if (EquipButton != null)
		{
			EquipButton.onClick.AddListener(OnEquipButtonClicked);
		}
	}

	private void OnEnable()
	{
		if (_shopItem != null)
		{
			UpdateState();
		}
	}

	public void SetShopItem(SFShopItem shopItem)
	{
		_shopItem = shopItem;
	}

	/// <summary>
	/// Shows the item's current state.
	/// </summary>
	public void UpdateState()
	{
		SFShopItem.EShopItemType type = _shopItem.ShopItemType;
		bool upgrade = type == SFShopItem.EShopItemType.Upgradable || type == SFShopItem.EShopItemType.Upgrade;
		bool owned = type == SFShopItem.EShopItemType.Equippable && SFShopManager.GetItemBalance(_shopItem.Id) > 0;
		// What a click buys; null when all levels are bought.
		SFShopItem target = upgrade ? _shopItem.Good.NextUpgrade : _shopItem;
		bool locked = target != null && target.IsLocked();

		SetText(NameText, _shopItem.DisplayName);
		SetText(PriceText, target == null ? "MAX" : owned ? string.Empty : string.Empty + target.Price);
		SetText(LevelText, upgrade ? SFShopManager.GetGoodUpgradeLevel(_shopItem.Good.Id) + "/" + _shopItem.Good.Upgrades.Count : string.Empty);
		SetText(EquipText, SFShopManager.IsItemEquipped(_shopItem.Id) ? "UNEQUIP" : "EQUIP");
		if (IconImage != null)
		{
			IconImage.sprite = locked && target.LockIconSprite != null ? target.LockIconSprite : _shopItem.Icon;
		}
		SetButton(BuyButton, !upgrade && !owned, !locked);
		SetButton(UpgradeButton, upgrade, target != null && !locked);
		SetButton(EquipButton, owned, true);
	}

	public void OnBuyButtonClicked()
	{
		if (BuyAction != null && BuyAction(_shopItem))
		{
			UpdateState();
		}
	}

	public void OnUpgradeButtonClicked()
	{
		if (UpgradeAction != null && UpgradeAction(_shopItem))
		{
			UpdateState();
		}
	}

	public void OnEquipButtonClicked()
	{
		if (SFShopManager.IsItemEquipped(_shopItem.Id))
		{
			StoreInventory.UnEquipVirtualGood(_shopItem.Id);
		}
		else
		{
			StoreInventory.EquipVirtualGood(_shopItem.Id);
		}
		UpdateState();
	}

	private static void SetText(Text text, string value)
	{
		if (text != null)
		{
			text.text = value;
		}
	}

	private static void SetButton(Button button, bool shown, bool interactable)
	{
		if (button != null)
		{
			button.gameObject.SetActive(shown);
			button.interactable = interactable;
		}
	}
}
