/*
 * Sets up rounds with bought upgrades and fish placed next to the player, then checks lives,
 * stamina, power, magnet size and coins. Round gives a new install 5000 coins, buys the named
 * upgrades at the title, enters a round and swings for 0.1 s. Leap places a prefab at an offset
 * from the player and runs 0.05 s so the contact can take place before the checks.
 */
using Soomla.Store;
using UnityEngine;
using Xunit;

/// <summary>
/// The round's rules: what the upgrades change, bites and bumps, and coins.
/// </summary>
public class RoundTests
{
	private static scr_player Round(params string[] upgrades)
	{
		Play.Install();
		Play.Do(Play.Title);
		StoreInventory.GiveItem("coins", 5000);
		foreach (string upgrade in upgrades)
		{
			StoreInventory.BuyItem(upgrade);
		}
		Play.Do("click PlayButton", "event Fader 1", "run 0.1", "hold D 0.1");
		return Play.Find<scr_player>();
	}

	private static scr_shark Leap(string prefab, Vector3 offset)
	{
		scr_system system = Play.Find<scr_system>();
		// The name "shark" selects the system's shark transform; any other name is looked up among
		// its fish prefabs.
		Transform fish = prefab == "shark" ? system.shark : System.Array.Find(system.fishes, f => f.name == prefab);
		scr_shark shark = Object.Instantiate(fish, scr_player.pref_player.position + offset, Quaternion.identity).GetComponent<scr_shark>();
		Play.Do("run 0.05");
		return shark;
	}

	[Fact]
	public void UpgradesGiveLivesStaminaMagnetAndSwingPower()
	{
		// Two extra-fish levels give 5 lives, and swing_1 scales power 8 by 1.1 to 8.8. The magnet
		// radius is 1.6, and stamina is 110 − 75 × 0.1 = 102.5 after the 0.1 s swing.
		scr_player player = Round("extra_fish_1", "extra_fish_2", "stamina_1", "coin_magnet_1", "swing_1");
		Assert.Equal(5, @global.maxlives);
		Assert.Equal(5, @global.lives);
		Assert.Equal(8 * 1.1f, @global.player_power, 3);
		Assert.Equal(1.6f, player.MagnetCollider.radius, 3);
		Assert.Equal(110 - 75 * 0.1f, @global.stamina, 3);
	}

	[Fact]
	public void BiteHoldsOnAndCostsALifeAndTheBigSharkTakesThemAll()
	{
		scr_player player = Round();
		// A fish 0.9 to the left bites: lives go from 3 to 2, the fish hangs under the fish
		// parent, and the shake button turns on.
		scr_shark fish = Leap("fish", new Vector3(-0.9f, 0, 0));
		Assert.Equal(2, @global.lives);
		Assert.Same(@global.fishparent, fish.transform.parent);
		Assert.Contains(fish, player.Fish);
		Assert.True(player.FishShakeButon.interactable);

		// The shark takes every life and turns the button off, and 0.1 s later the rope is no
		// longer kinematic.
		Leap("shark", new Vector3(-1.2f, 1, 0));
		Assert.Equal(0, @global.lives);
		Assert.False(player.FishShakeButon.interactable);
		Play.Do("run 0.1");
		Assert.False(player.rope.isKinematic);
	}

	[Fact]
	public void BumpWithTheSnoutCostsStaminaAndToughHalvesIt()
	{
		Round();
		@global.stamina = 100;
		// A fish 1.1 to the right meets the snout: no life is lost and stamina drops from 100 to
		// about half. With tough_1 the loss is about a quarter.
		Leap("fish", new Vector3(1.1f, 0, 0));
		Assert.Equal(3, @global.lives);
		Assert.InRange(@global.stamina, 49, 52);

		Round("tough_1");
		@global.stamina = 100;
		Leap("fish", new Vector3(1.1f, 0, 0));
		Assert.InRange(@global.stamina, 74, 77);
	}

	[Fact]
	public void HarpoonsComeSoonerTheLongerTheRoundLasts()
	{
		Round("extra_fish_1", "extra_fish_2");
		Play.Do("run 15");
		bool spawned = false;
		Object.Instantiate(Play.Find<scr_system>().vertical_fish).GetComponent<SFVerticalFish>().AddFishSpawnedHandler(fish => spawned = true);
		// 0.75 s of lead time at 15 seconds: the fish comes about 0.75 s after the spawner, not 1.5 s.
		Play.Do("run 1");
		Assert.True(spawned);
	}

	[Fact]
	public void CoinsInTheMagnetAreDrawnInAndPickedIntoTheShopBalance()
	{
		scr_player player = Round("coin_magnet_1");
		int balance = StoreInventory.GetItemBalance("coins");
		// Below the player, out of its reach (0.7 + 0.5) but in the magnet's (1.6 + 0.5): it falls away unless drawn in.
		Object.Instantiate(Play.Find<scr_system>().coin, player.transform.position + new Vector3(0, -1.9f, 0), Quaternion.identity);
		// Allows at most one second (ten 0.1 s steps) for the pickup, which then shows in the
		// store balance, the round's count and PlayerPrefs.
		Assert.True(Play.Until(() => @global.coins == 1, 1));
		Assert.Equal(balance + 1, StoreInventory.GetItemBalance("coins"));
		Assert.Equal(1, @global.coins);
		Assert.Equal(1, PlayerPrefs.GetInt("coins"));
	}
}
