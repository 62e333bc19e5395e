// Stand-in for the Soomla store's events: a plain local replacement. Not the vendor's code.
namespace Soomla.Store
{
	/// <summary>
	/// What the store reports; StoreInventory raises them, listeners add themselves with +=.
	/// </summary>
	public static class StoreEvents
	{
		/// <summary>
		/// A currency's balance changed: (currency, new balance, amount added; negative when taken).
		/// </summary>
		public static System.Action<VirtualCurrency, int, int> OnCurrencyBalanceChanged = delegate { };

		/// <summary>
		/// A good's balance changed: (good, new balance, amount added; negative when taken).
		/// </summary>
		public static System.Action<VirtualGood, int, int> OnGoodBalanceChanged = delegate { };

		/// <summary>
		/// An item was bought (after it was paid and given).
		/// </summary>
		public static System.Action<PurchasableVirtualItem> OnItemPurchased = delegate { };

		public static System.Action<EquippableVG> OnGoodEquipped = delegate { };

		public static System.Action<EquippableVG> OnGoodUnEquipped = delegate { };
	}
}
