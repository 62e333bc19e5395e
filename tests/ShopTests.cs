/*
 * Tests for the shop. Each one boots a fresh install to the title scene, then drives the shared
 * Soomla store inventory and the shop manager. The checks cover coin balances, upgrade levels,
 * which clones appear on the paper doll, whether an unlock survives a restart, and the order of
 * the shop's coin events.
 */
using System.Collections.Generic;
using Soomla.Store;
using UnityEngine;
using Xunit;

/// <summary>
/// The shop: paying with coins, upgrade levels, equipping onto the doll, locks and coin events.
/// </summary>
public class ShopTests
{
	/// <summary>
	/// Each test calls this first, so it starts from a new install on the title scene before it
	/// looks up the shop manager.
	/// </summary>
	private static SFShopManager Shop()
	{
		Play.Install();
		Play.Do(Play.Title);
		return Play.Find<SFShopManager>();
	}

	[Fact]
	public void UpgradesGoLevelByLevelToTheLast()
	{
		SFShopManager shop = Shop();
		SFShopList list = Play.Find<SFTipManager>().UpgradeList;
		SFShopItem tough = shop.GetShopItem("tough");
		StoreInventory.GiveItem("coins", 1000);
		Assert.Equal("", SFShopManager.GetGoodCurrentUpgrade("tough"));
		Assert.Equal("tough_1", SFShopManager.GetGoodFirstUpgrade("tough"));
		Assert.Equal("tough_1", tough.NextUpgrade.Id);

		// Upgrading through the base item buys level one, tough_1.
		Assert.True(list.OnUpgradeShopItem(tough));
		Assert.Equal(1, SFShopManager.GetGoodUpgradeLevel("tough"));
		Assert.Equal("tough_1", SFShopManager.GetGoodCurrentUpgrade("tough"));
		Assert.Equal("tough_2", shop.GetShopItem("tough_1").NextUpgrade.Id);
		// The second level is bought through the tough_1 item. After that the base item has no
		// next upgrade, so a third attempt returns false and the level stays at 2.
		Assert.True(list.OnUpgradeShopItem(shop.GetShopItem("tough_1")));
		Assert.Null(tough.NextUpgrade);
		Assert.False(list.OnUpgradeShopItem(tough));
		Assert.Equal(2, SFShopManager.GetGoodUpgradeLevel("tough"));
		// 1000 - 100 - 200 = 700 coins, so level one costs 100 and level two costs 200.
		Assert.Equal(1000 - 100 - 200, SFShopManager.GetItemBalance("coins"));
	}

	[Fact]
	public void OneHatAtATimeIsWornOnTheDollAndTakingItOffShowsTheDefault()
	{
		SFShopManager shop = Shop();
		SFPaperdoll doll = Play.Find<SFPaperdoll>();
		StoreInventory.GiveItem("coins", 1000);
		foreach (string id in new[] { "hat_cap", "hat_crown", "shoes_red" })
		{
			StoreInventory.BuyItem(id);
		}

		StoreInventory.EquipVirtualGood("hat_cap");
		StoreInventory.EquipVirtualGood("shoes_red");
		// The doll shows a clone of each equipped prefab, and wearing a hat hides the default hat.
		Assert.Equal("cap(Clone)", doll.GetEquipedHat().name);
		Assert.False(doll.DefaultHat.gameObject.activeSelf);
		Assert.Equal("sneaker_left(Clone)", doll.GetEquipedShoes().name);
		// Equipping a second hat unequips the first. Running 0.1 seconds lets the cap clone's
		// removal take effect before the object scan.
		StoreInventory.EquipVirtualGood("hat_crown");
		Play.Do("run 0.1");
		Assert.False(SFShopManager.IsItemEquipped("hat_cap"));
		Assert.Equal("crown(Clone)", doll.GetEquipedHat().name);
		Assert.DoesNotContain(EngineHost.AllObjects(), o => o.name == "cap(Clone)");

		// Taking off the only worn hat leaves no hat clone and shows the default again.
		StoreInventory.UnEquipVirtualGood("hat_crown");
		Assert.Null(doll.GetEquipedHat());
		Assert.True(doll.DefaultHat.gameObject.activeSelf);
	}

	[Fact]
	public void LockedItemIsNotSoldAndAnUnlockLastsToTheNextRun()
	{
		SFShopManager shop = Shop();
		StoreInventory.GiveItem("coins", 1000);
		// A locked item is refused, and the balance stays at 1000.
		Assert.False(Play.Find<SFTipManager>().UpgradeList.OnBuyShopItem(shop.GetShopItem("fish_shake_upgrade_one")));
		Assert.Equal(1000, SFShopManager.GetItemBalance("coins"));
		shop.GetShopItem("fish_shake_upgrade_one").UnlockItem();
		// The unlock is checked after a restart and a reload of the title, so it must have been
		// stored.
		Play.Restart();
		Play.Do(Play.Title);
		Assert.False(Play.Find<SFShopManager>().GetShopItem("fish_shake_upgrade_one").IsLocked());
	}

	[Fact]
	public void EarnedCoinsReachTheMissionsAndBigGainsCountUpInTheCoinText()
	{
		SFShopManager shop = Shop();
		List<string> events = new List<string>();
		shop.AddCoinEarnedHandler((currency, amount) => events.Add("earned " + amount));
		shop.AddBalanceChangedHandler((currency, balance, added) => events.Add("balance " + balance + " +" + added));
		shop.AddCoins(3, true);
		StoreInventory.GiveItem("coins", 50);
		// Adding the balance handler reports the current balance at once ("0 +0"). AddCoins(3,
		// true) raises the balance event before the earned event. GiveItem raises only a balance
		// event, taking 3 to 53.
		Assert.Equal(new[] { "balance 0 +0", "balance 3 +3", "earned 3", "balance 53 +50" }, events);

		Play.Do("click PlayButton", "event Fader 1", "run 0.5");
		UnityEngine.UI.Text coins = Play.Object("Coins").GetComponent<UnityEngine.UI.Text>();
		StoreInventory.GiveItem("coins", 40);
		Play.Do("run 0.5");
		// Half a second into a gain of 40, the text is still counting up from 53 toward 93.
		Assert.InRange(int.Parse(coins.text), 54, 92);
		Play.Do("run 0.6");
		Assert.Equal("93", coins.text);
		// A loss of 3 shows at once as 90, with no count-down.
		StoreInventory.TakeItem("coins", 3);
		Assert.Equal("90", coins.text);
	}
}
