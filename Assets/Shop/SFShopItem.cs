using System.Collections.Generic;
using Soomla.Store;
using UnityEngine;

/// <summary>
/// One item of the shop's catalog: scene data under the SFShopManager's object, usually in an
/// SFShopCategory. Prices are in coins. The levels of an Upgradable item are the Upgrade items
/// directly under it, in order.
/// </summary>
public class SFShopItem : MonoBehaviour
{
	/// <summary>
	/// What kind of item it is.
	/// </summary>
	public enum EShopItemType
	{
		/// <summary>
		/// Counted by units and used up one at a time (the fish shake).
		/// </summary>
		SingleUse,
		/// <summary>
		/// Gives PackAmount of PackItemId when bought.
		/// </summary>
		Pack,
		/// <summary>
		/// Bought once, then worn or taken off.
		/// </summary>
		Equippable,
		/// <summary>
		/// Improved level by level through its child Upgrade items.
		/// </summary>
		Upgradable,
		/// <summary>
		/// One level of the Upgradable item it sits under.
		/// </summary>
		Upgrade
	}

	/// <summary>
	/// The store's id of the item.
	/// </summary>
	public string Id;

	/// <summary>
	/// The name shown in the store.
	/// </summary>
	public string DisplayName;

	public EShopItemType ShopItemType;

	/// <summary>
	/// Price in coins (for an Upgradable item, see its levels).
	/// </summary>
	public int Price;

	public Sprite Icon;

	/// <summary>
	/// The item starts locked until UnlockItem (which lasts between runs).
	/// </summary>
	public bool Locked;

	/// <summary>
	/// The icon shown instead of Icon while the item is locked.
	/// </summary>
	public Sprite LockIconSprite;

	/// <summary>
	/// For a Pack: the id of the item it holds.
	/// </summary>
	public string PackItemId;

	/// <summary>
	/// For a Pack: how many of PackItemId it holds.
	/// </summary>
	public int PackAmount;

	private PurchasableVirtualItem _virtualItem;

	/// <summary>
	/// The Upgradable item this level belongs to; for any other item, the item itself.
	/// </summary>
	public SFShopItem Good
	{
		get { return ShopItemType == EShopItemType.Upgrade ? transform.parent.GetComponent<SFShopItem>() : this; }
	}

	/// <summary>
	/// The item's upgrade levels in order (its child Upgrade items).
	/// </summary>
	public List<SFShopItem> Upgrades
	{
		get
		{
			List<SFShopItem> levels = new List<SFShopItem>();
			for (int i = 0; i < transform.childCount; i++)
			{
				SFShopItem level = transform.GetChild(i).GetComponent<SFShopItem>();
				if (level != null && level.ShopItemType == EShopItemType.Upgrade)
				{
					levels.Add(level);
				}
			}
			return levels;
		}
	}

	/// <summary>
	/// For an upgrade level, the level after it; for an Upgradable item, the level to buy next.
	/// Null after the last level.
	/// </summary>
	public SFShopItem NextUpgrade
	{
		get
		{
			List<SFShopItem> levels = Good.Upgrades;
			int next = ShopItemType == EShopItemType.Upgrade ? levels.IndexOf(this) + 1 : SFShopManager.GetGoodUpgradeLevel(Id);
			return next < levels.Count ? levels[next] : null;
		}
	}

	public bool IsLocked()
	{
		return Locked && !PlayerPrefs.HasKey("Unlocked_" + Id);
	}

	public void UnlockItem()
	{
		PlayerPrefs.SetInt("Unlocked_" + Id, 1);
	}

	/// <summary>
	/// The store's item for this one (made on first use), priced in coins.
	/// </summary>
	public PurchasableVirtualItem GetSoomlaPurchableVirtualItem()
	{
		if (_virtualItem != null)
		{
			return _virtualItem;
		}
		switch (ShopItemType)
		{
			case EShopItemType.Pack:
				_virtualItem = new SingleUsePackVG { GoodItemId = PackItemId, GoodAmount = PackAmount };
				break;
			case EShopItemType.Equippable:
				SFShopCategory category = GetComponentInParent<SFShopCategory>();
				_virtualItem = new EquippableVG { Category = category != null ? category.name : null };
				break;
			case EShopItemType.Upgradable:
				_virtualItem = new LifetimeVG();
				break;
			case EShopItemType.Upgrade:
				_virtualItem = new UpgradeVG { GoodItemId = Good.Id, Level = Good.Upgrades.IndexOf(this) + 1 };
				break;
			default:
				_virtualItem = new SingleUseVG();
				break;
		}
		_virtualItem.ItemId = Id;
		_virtualItem.PriceItemId = SFShopManager.CoinsId;
		_virtualItem.Price = Price;
		return _virtualItem;
	}
}
