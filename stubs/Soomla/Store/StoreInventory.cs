// Stand-in for the Soomla store's inventory: a plain local replacement that keeps balances,
// equipped goods and upgrade levels in Soomla.KeyValueStorage (so they last between runs). Only
// purchases with a virtual currency exist here. Not the vendor's code.
using System;

namespace Soomla.Store
{
	/// <summary>
	/// Balances of the catalog's items (StoreInfo), buying with a currency, equipping and upgrades.
	/// Storage keys: "balance.ID", "equipped.ID", "upgrade.ID" and "upgradeLevel.ID".
	/// </summary>
	public static class StoreInventory
	{
		public static int GetItemBalance(string itemId)
		{
			return ReadInt("balance." + itemId);
		}

		/// <summary>
		/// Adds amount of the item (for a pack, its contents) without payment.
		/// </summary>
		public static void GiveItem(string itemId, int amount)
		{
			VirtualItem item = StoreInfo.GetItemByItemId(itemId);
			SingleUsePackVG pack = item as SingleUsePackVG;
			if (pack != null)
			{
				GiveItem(pack.GoodItemId, amount * pack.GoodAmount);
				return;
			}
			ChangeBalance(item, amount);
		}

		/// <summary>
		/// Takes amount of the item; a balance never goes below 0.
		/// </summary>
		public static void TakeItem(string itemId, int amount)
		{
			ChangeBalance(StoreInfo.GetItemByItemId(itemId), -amount);
		}

		/// <summary>
		/// Pays the item's price and gives it (an upgrade becomes its good's current one). False,
		/// with nothing changed, when the balance of the price's currency is short.
		/// </summary>
		public static bool BuyItem(string itemId)
		{
			PurchasableVirtualItem item = StoreInfo.GetItemByItemId(itemId) as PurchasableVirtualItem;
			if (item == null || (item.Price > 0 && GetItemBalance(item.PriceItemId) < item.Price))
			{
				return false;
			}
			if (item.Price > 0)
			{
				TakeItem(item.PriceItemId, item.Price);
			}
			UpgradeVG upgrade = item as UpgradeVG;
			if (upgrade != null)
			{
				KeyValueStorage.SetValue("upgrade." + upgrade.GoodItemId, upgrade.ItemId);
				KeyValueStorage.SetValue("upgradeLevel." + upgrade.GoodItemId, upgrade.Level.ToString());
			}
			else
			{
				GiveItem(itemId, 1);
			}
			StoreEvents.OnItemPurchased(item);
			return true;
		}

		public static bool IsVirtualGoodEquipped(string goodItemId)
		{
			return KeyValueStorage.GetValue("equipped." + goodItemId) == "true";
		}

		/// <summary>
		/// Equips an owned good, after unequipping the equipped ones of its category.
		/// </summary>
		public static void EquipVirtualGood(string goodItemId)
		{
			EquippableVG good = StoreInfo.GetItemByItemId(goodItemId) as EquippableVG;
			if (good == null || GetItemBalance(goodItemId) == 0)
			{
				return;
			}
			foreach (VirtualItem item in StoreInfo.GetItems())
			{
				EquippableVG other = item as EquippableVG;
				if (other != null && other != good && !string.IsNullOrEmpty(good.Category) && other.Category == good.Category && IsVirtualGoodEquipped(other.ItemId))
				{
					UnEquipVirtualGood(other.ItemId);
				}
			}
			KeyValueStorage.SetValue("equipped." + goodItemId, "true");
			StoreEvents.OnGoodEquipped(good);
		}

		public static void UnEquipVirtualGood(string goodItemId)
		{
			EquippableVG good = StoreInfo.GetItemByItemId(goodItemId) as EquippableVG;
			if (good == null)
			{
				return;
			}
			KeyValueStorage.SetValue("equipped." + goodItemId, "false");
			StoreEvents.OnGoodUnEquipped(good);
		}

		/// <summary>
		/// Level of the good's current upgrade; 0 when none was bought.
		/// </summary>
		public static int GetGoodUpgradeLevel(string goodItemId)
		{
			return ReadInt("upgradeLevel." + goodItemId);
		}

		/// <summary>
		/// Id of the good's current upgrade; "" when none was bought.
		/// </summary>
		public static string GetGoodCurrentUpgrade(string goodItemId)
		{
			return KeyValueStorage.GetValue("upgrade." + goodItemId) ?? string.Empty;
		}

		private static void ChangeBalance(VirtualItem item, int amount)
		{
			if (item == null)
			{
				return;
			}
			int old = GetItemBalance(item.ItemId);
			int balance = Math.Max(0, item is LifetimeVG ? Math.Min(1, old + amount) : old + amount);
			KeyValueStorage.SetValue("balance." + item.ItemId, balance.ToString());
			if (item is VirtualCurrency)
			{
				StoreEvents.OnCurrencyBalanceChanged((VirtualCurrency)item, balance, balance - old);
			}
			else if (item is VirtualGood)
			{
				StoreEvents.OnGoodBalanceChanged((VirtualGood)item, balance, balance - old);
			}
		}

		private static int ReadInt(string key)
		{
			int value;
			int.TryParse(KeyValueStorage.GetValue(key), out value);
			return value;
		}
	}
}
