using System.Collections.Generic;
using Soomla.Store;
using UnityEngine;

/// <summary>
/// A store list. When it starts it makes a row (a copy of ElementPrefab, under Content) for each
/// item of its categories except upgrade levels, and it buys and upgrades for its rows with coins;
/// short of coins it shows the store's "not enough coins" warning.
/// </summary>
public class SFShopList : MonoBehaviour
{
	/// <summary>
	/// The categories whose items are listed, in order.
	/// </summary>
	public SFShopCategory[] Categories = new SFShopCategory[0];

	/// <summary>
	/// The row that is copied for each item; keep it inactive and outside Content.
	/// </summary>
	public SFShopItemElement ElementPrefab;

	/// <summary>
	/// Where the rows go (e.g. the scroll view's content); this object when empty.
	/// </summary>
	public Transform Content;

	/// <summary>
	/// The store whose TheNotEnoughCoins warning shows when coins are short.
	/// </summary>
	public SFBaitStore Store;

	private List<SFShopItemElement> _elements = new List<SFShopItemElement>();

	private void Start()
	{
		foreach (SFShopCategory category in Categories)
		{
			foreach (SFShopItem shopItem in category.GetComponentsInChildren<SFShopItem>())
			{
				if (shopItem.ShopItemType == SFShopItem.EShopItemType.Upgrade)
				{
					continue;
				}
				SFShopItemElement element = Instantiate(ElementPrefab);
				element.transform.SetParent(Content != null ? Content : transform);
				element.SetShopItem(shopItem);
				element.BuyAction = OnBuyShopItem;
				element.UpgradeAction = OnUpgradeShopItem;
				element.gameObject.SetActive(true);
				element.UpdateState();
				_elements.Add(element);
			}
		}

		// Rows show ownership and equipped state, which a buy or equip elsewhere can change.
		SFShopManager shopManager = FindObjectOfType<SFShopManager>();
		shopManager.AddItemPurchasedHandler(UpdateElements);
		shopManager.AddItemEquippedHandler(UpdateElements);
		shopManager.AddItemUnequippedHandler(UpdateElements);
	}

	private void UpdateElements(SFShopItem changedItem)
	{
		foreach (SFShopItemElement element in _elements)
		{
			element.UpdateState();
		}
	}

	/// <summary>
	/// Buys the item with coins. False when it is locked or coins are short (then the warning
	/// shows).
	/// </summary>
	public bool OnBuyShopItem(SFShopItem shopItem)
	{
		if (shopItem == null || shopItem.IsLocked())
		{
			return false;
		}
		if (StoreInventory.BuyItem(shopItem.Id))
		{
			return true;
		}
		if (Store != null)
		{
			Store.TheNotEnoughCoins.SetActive(true);
		}
		return false;
	}

	/// <summary>
	/// Buys the next upgrade level of the item (or of the item the given level belongs to) as
	/// OnBuyShopItem does; false when all levels are bought.
	/// </summary>
	public bool OnUpgradeShopItem(SFShopItem shopItem)
	{
		return OnBuyShopItem(shopItem.Good.NextUpgrade);
	}
}
