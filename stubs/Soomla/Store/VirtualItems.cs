// Stand-in for the Soomla store's virtual item types: a plain local replacement. Not the vendor's
// code.
namespace Soomla.Store
{
	/// <summary>
	/// An item of the store's catalog, known by its id.
	/// </summary>
	public class VirtualItem
	{
		public string ItemId;

		/// <summary>
		/// Gives amount of this item (no payment).
		/// </summary>
		public void Give(int amount)
		{
			StoreInventory.GiveItem(ItemId, amount);
		}
	}

	/// <summary>
	/// A currency; prices are paid in one.
	/// </summary>
	public class VirtualCurrency : VirtualItem
	{
	}

	/// <summary>
	/// An item with a price: Price of the currency PriceItemId.
	/// </summary>
	public class PurchasableVirtualItem : VirtualItem
	{
		public string PriceItemId;
		public int Price;
	}

	/// <summary>
	/// A good: an item whose balance is not a currency's.
	/// </summary>
	public abstract class VirtualGood : PurchasableVirtualItem
	{
	}

	/// <summary>
	/// A good counted by units, used up one at a time.
	/// </summary>
	public class SingleUseVG : VirtualGood
	{
	}

	/// <summary>
	/// A pack: giving one gives GoodAmount of GoodItemId; the pack itself has no balance.
	/// </summary>
	public class SingleUsePackVG : VirtualGood
	{
		public string GoodItemId;
		public int GoodAmount;
	}

	/// <summary>
	/// A good owned at most once (balance 0 or 1).
	/// </summary>
	public class LifetimeVG : VirtualGood
	{
	}

	/// <summary>
	/// An owned good that can be equipped; equipping one unequips the others of its Category
	/// (none when empty).
	/// </summary>
	public class EquippableVG : LifetimeVG
	{
		public string Category;
	}

	/// <summary>
	/// Level Level (1 for the first) of the good GoodItemId; buying it makes it the good's current
	/// upgrade.
	/// </summary>
	public class UpgradeVG : VirtualGood
	{
		public string GoodItemId;
		public int Level;
	}
}
