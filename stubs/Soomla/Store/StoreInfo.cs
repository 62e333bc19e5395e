// Stand-in for the Soomla store's catalog: a plain local replacement. Not the vendor's code.
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
	/// <summary>
	/// The catalog of items the store knows, set by the game when its shop starts.
	/// </summary>
	public static class StoreInfo
	{
		private static List<VirtualItem> _items = new List<VirtualItem>();

		/// <summary>
		/// Replaces the catalog.
		/// </summary>
		public static void SetItems(List<VirtualItem> items)
		{
			_items = items;
		}

		/// <summary>
		/// The catalog's items.
		/// </summary>
		public static List<VirtualItem> GetItems()
		{
			return _items;
		}

		/// <summary>
		/// The item with that id; null (and an error logged) when the catalog has none.
		/// </summary>
		public static VirtualItem GetItemByItemId(string itemId)
		{
			VirtualItem item = _items.Find(i => i.ItemId == itemId);
			if (item == null)
			{
				Debug.LogError("Soomla store: no item with id " + itemId + " in the catalog.");
			}
			return item;
		}

		/// <summary>
		/// The first upgrade level of the good, or null when it has none.
		/// </summary>
		public static UpgradeVG GetFirstUpgradeForVirtualGood(string goodItemId)
		{
			return (UpgradeVG)_items.Find(i => i is UpgradeVG && ((UpgradeVG)i).GoodItemId == goodItemId && ((UpgradeVG)i).Level == 1);
		}
	}
}
