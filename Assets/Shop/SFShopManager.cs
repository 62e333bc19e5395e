using System;
using System.Collections.Generic;
using Soomla.Store;
using UnityEngine;

/// <summary>
/// The shop. Its child SFShopItems are the catalog: when it starts it hands them (and the coin
/// currency) to the store, then reports itself initialized. Balances, equipped items and upgrade
/// levels are the store's and last between runs; the store's events reach the handlers added here.
/// Keep it on an object that stays active.
/// </summary>
public class SFShopManager : MonoBehaviour
{
	/// <summary>
	/// Id of the coin currency, which pays every price.
	/// </summary>
	public const string CoinsId = "coins";

	private bool _initialized;
	private Action _shopInitialized;
	private Action<string, int> _coinEarned;
	private Action<string, int> _goodBalanceChanged;
	private Action<string, int, int> _balanceChanged;
	private Action<SFShopItem> _itemPurchased;
	private Action<SFShopItem> _itemEquipped;
	private Action<SFShopItem> _itemUnequipped;

	private void OnEnable()
	{
		StoreEvents.OnCurrencyBalanceChanged += OnCurrencyBalanceChanged;
		StoreEvents.OnGoodBalanceChanged += OnGoodBalanceChanged;
		StoreEvents.OnItemPurchased += OnItemPurchased;
		StoreEvents.OnGoodEquipped += OnGoodEquipped;
		StoreEvents.OnGoodUnEquipped += OnGoodUnEquipped;
	}

	private void OnDisable()
	{
		StoreEvents.OnCurrencyBalanceChanged -= OnCurrencyBalanceChanged;
		StoreEvents.OnGoodBalanceChanged -= OnGoodBalanceChanged;
		StoreEvents.OnItemPurchased -= OnItemPurchased;
		StoreEvents.OnGoodEquipped -= OnGoodEquipped;
		StoreEvents.OnGoodUnEquipped -= OnGoodUnEquipped;
	}

	/// <summary>
	/// Registers the catalog, runs the initialized handlers and shows the coin balance to the
	/// balance handlers.
	/// </summary>
	private void Start()
	{
		List<VirtualItem> catalog = new List<VirtualItem> { new VirtualCurrency { ItemId = CoinsId } };
		foreach (SFShopItem shopItem in GetComponentsInChildren<SFShopItem>())
		{
			catalog.Add(shopItem.GetSoomlaPurchableVirtualItem());
		}
		StoreInfo.SetItems(catalog);

		_initialized = true;
		_shopInitialized?.Invoke();
		_shopInitialized = null;
		_balanceChanged?.Invoke(CoinsId, GetItemBalance(CoinsId), 0);
	}

	public static int GetItemBalance(string itemId)
	{
		return StoreInventory.GetItemBalance(itemId);
	}

	public static void TakeItem(string itemId, int amount)
	{
		StoreInventory.TakeItem(itemId, amount);
	}

	public static bool IsItemEquipped(string itemId)
	{
		return StoreInventory.IsVirtualGoodEquipped(itemId);
	}

	/// <summary>
	/// Number of upgrade levels bought for the item (0 when none).
	/// </summary>
	public static int GetGoodUpgradeLevel(string itemId)
	{
		return StoreInventory.GetGoodUpgradeLevel(itemId);
	}

	/// <summary>
	/// Id of the item's last bought upgrade level, "" when none.
	/// </summary>
	public static string GetGoodCurrentUpgrade(string itemId)
	{
		return StoreInventory.GetGoodCurrentUpgrade(itemId);
	}

	/// <summary>
	/// Id of the item's first upgrade level, "" when it has none.
	/// </summary>
	public static string GetGoodFirstUpgrade(string itemId)
	{
		UpgradeVG first = StoreInfo.GetFirstUpgradeForVirtualGood(itemId);
		return first != null ? first.ItemId : string.Empty;
	}

	/// <summary>
	/// The catalog's item with that id, or null.
	/// </summary>
	public SFShopItem GetShopItem(string itemId)
	{
		foreach (SFShopItem shopItem in GetComponentsInChildren<SFShopItem>())
		{
			if (shopItem.Id == itemId)
			{
				return shopItem;
			}
		}
		return null;
	}

	/// <summary>
	/// Gives coins; earned ones (picked up in a round) also reach the coin earned handlers.
	/// </summary>
	public void AddCoins(int amount, bool earned)
	{
		StoreInventory.GiveItem(CoinsId, amount);
		if (earned)
		{
			_coinEarned?.Invoke(CoinsId, amount);
		}
	}

	/// <summary>
	/// The handler runs once the shop is initialized; added after that, it runs at once.
	/// </summary>
	public void AddShopInitializedHandler(Action handler)
	{
		if (_initialized)
		{
			handler();
		}
		else
		{
			_shopInitialized += handler;
		}
	}

	/// <summary>
	/// Coins earned through AddCoins: (currency id, amount).
	/// </summary>
	public void AddCoinEarnedHandler(Action<string, int> handler)
	{
		_coinEarned += handler;
	}

	/// <summary>
	/// A good's balance changed: (item id, change).
	/// </summary>
	public void AddOnGoodBalanceChangedHandler(Action<string, int> handler)
	{
		_goodBalanceChanged += handler;
	}

	/// <summary>
	/// The coin balance changed: (currency id, balance, amount added). Once the shop is
	/// initialized, a new handler is told the current balance at once (amount added 0).
	/// </summary>
	public void AddBalanceChangedHandler(Action<string, int, int> handler)
	{
		_balanceChanged += handler;
		if (_initialized)
		{
			handler(CoinsId, GetItemBalance(CoinsId), 0);
		}
	}

	public void AddItemPurchasedHandler(Action<SFShopItem> handler)
	{
		_itemPurchased += handler;
	}

	public void AddItemEquippedHandler(Action<SFShopItem> handler)
	{
		_itemEquipped += handler;
	}

	public void AddItemUnequippedHandler(Action<SFShopItem> handler)
	{
		_itemUnequipped += handler;
	}

	private void OnCurrencyBalanceChanged(VirtualCurrency currency, int balance, int amountAdded)
	{
		_balanceChanged?.Invoke(currency.ItemId, balance, amountAdded);
	}

	private void OnGoodBalanceChanged(VirtualGood good, int balance, int amountAdded)
	{
		_goodBalanceChanged?.Invoke(good.ItemId, amountAdded);
	}

	private void OnItemPurchased(PurchasableVirtualItem item)
	{
		Notify(_itemPurchased, item);
	}

	private void OnGoodEquipped(EquippableVG good)
	{
		Notify(_itemEquipped, good);
	}

	private void OnGoodUnEquipped(EquippableVG good)
	{
		Notify(_itemUnequipped, good);
	}

	private void Notify(Action<SFShopItem> handlers, VirtualItem item)
	{
		SFShopItem shopItem = GetShopItem(item.ItemId);
		if (handlers != null && shopItem != null)
		{
			handlers(shopItem);
		}
	}
}
