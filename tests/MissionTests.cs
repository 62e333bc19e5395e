/*
 * Checks missions through SFBaitAchievementsManager.Instance after real rounds, and checks each
 * trigger class on its own. Three slots hold active and pending missions together. A mission
 * completed mid-round stays pending until OnGameOver, and then the next mission in line takes its
 * slot. Per-round scores reset on retry and on relaunch, while other progress is kept across
 * relaunches.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Common.Source.Achievements.Triggers;
using Assets.Scripts;
using UnityEngine;
using Xunit;

/// <summary>
/// The missions: slots, pending until the round is over, what lasts and what restarts, the
/// all-done unlock, and what each trigger counts.
/// </summary>
public class MissionTests
{
	/// <summary>
	/// Mission ids in list order, so whole lists can be compared with Assert.Equal.
	/// </summary>
	private static string[] Ids(System.Collections.Generic.IEnumerable<Assets.Common.Source.Achievements.SFAchievement> missions)
	{
		return missions.Select(a => a.GetId()).ToArray();
	}

	[Fact]
	public void CompletedMissionKeepsItsSlotUntilTheRoundIsOverThenTheNextOneTakesIt()
	{
		Play.Install();
		Play.Do(Play.Game);
		// Eleven seconds after the first swing pass survive_10's ten. The mission stays pending,
		// bites_3 has not yet replaced it, and pending and active missions together still fill
		// three slots.
		Play.Do("hold D 0.2", "run 11");
		SFBaitAchievementsManager missions = SFBaitAchievementsManager.Instance;
		Assert.Equal(new[] { "survive_10" }, Ids(missions.GetPendingCompletedAchievements()));
		Assert.DoesNotContain("bites_3", Ids(missions.GetActiveAchievements()));
		Assert.Equal(3, missions.GetActiveAchievements().Count + missions.GetPendingCompletedAchievements().Count);

		// Game over empties the pending list, and bites_3 enters the last slot.
		missions.OnGameOver();
		Assert.Empty(missions.GetPendingCompletedAchievements());
		Assert.Equal("bites_3", Ids(missions.GetActiveAchievements()).Last());
	}

	[Fact]
	public void ProgressLastsAcrossRunsButPerRoundMissionsStartAgain()
	{
		Play.Install();
		Play.Do(Play.Game);
		Play.Do("hold D 0.2", "run 5");
		SFBaitAchievementsManager missions = SFBaitAchievementsManager.Instance;
		// The avoid score is kept to compare after a relaunch; survive_10 reads 5 after 5 s.
		float avoided = missions.GetActiveAchievements()[1].GetTrigger().GetScore();
		Assert.Equal(5, missions.GetActiveAchievements()[0].GetTrigger().GetScore());

		// Retry resets the survival score to 0, and so does the relaunch, while the avoid score is
		// the same as before.
		Play.Do("press Escape", "click PauseRetryButton", "run 0.5");
		Assert.Equal(0, SFBaitAchievementsManager.Instance.GetActiveAchievements()[0].GetTrigger().GetScore());

		Play.Restart();
		Play.Do(Play.Title);
		Assert.Equal(new[] { "survive_10", "avoid_5", "lose_fast" }, Ids(SFBaitAchievementsManager.Instance.GetActiveAchievements()));
		Assert.Equal(0, SFBaitAchievementsManager.Instance.GetActiveAchievements()[0].GetTrigger().GetScore());
		Assert.Equal(avoided, SFBaitAchievementsManager.Instance.GetActiveAchievements()[1].GetTrigger().GetScore());
	}

	[Fact]
	public void AllMissionsDoneUnlocksTheFishFryUpgradeOnce()
	{
		Play.Install();
		foreach (string id in new[] { "survive_10", "avoid_5", "lose_fast", "bites_3", "hits_3", "coins_20", "wear_cap" })
		{
			// All seven missions are marked with state 3 before the relaunch.
			PlayerPrefs.SetInt("Achievement_State_" + id, 3);
		}
		Play.Restart();
		Play.Do(Play.Title);
		SFShopItem fishFry = Play.Find<SFShopManager>().GetShopItem("fish_shake_upgrade_one");
		// The fish-fry upgrade stays locked until a game over. Two game overs unlock it but record
		// COMPLETED_ALL_MISSIONS only once, and the pause screen says all missions are complete.
		Assert.True(fishFry.IsLocked());

		SFBaitAchievementsManager.Instance.OnGameOver();
		SFBaitAchievementsManager.Instance.OnGameOver();
		Assert.False(fishFry.IsLocked());
		Assert.Single(Play.Find<SFStatisticsManager>().Records, r => r.Action == "COMPLETED_ALL_MISSIONS" && r.Count == 1);
		Assert.Contains("Text=All missions complete!", Play.Do("press Escape", "show"));
	}

	[Fact]
	public void MissionWithoutARewardLeavesTheNextOnesRewardShown()
	{
		Play.Install();
		Play.Do(Play.Game);
		Play.Lose();
		// With the first pending reward removed, stepping through the lose screen must not throw,
		// and the next mission's reward of 30 is still shown.
		SFBaitAchievementsManager.Instance.GetPendingCompletedAchievements()[0].Reward = null;
		string log = Play.Do("event LoseScreen 2", "event LoseScreen 4", "show");
		Assert.DoesNotContain("Exception", log);
		Assert.Contains("reward=30", log);
	}

	[Fact]
	public void TriggersCountOnlyWhatTheirSettingsAskUpToTheLimit()
	{
		// A report with 1 bite exceeds MaxBites 0 and is ignored, 4.7 counts as a score of 4, and
		// 12 is capped at the limit of 10, which completes the trigger.
		SFRecordAchievementTrigger record = new SFRecordAchievementTrigger { Limit = 10, MaxBites = 0 };
		Assert.False(record.NotifyRecordUpdated(0, 4, 1));
		Assert.True(record.NotifyRecordUpdated(0, 4.7f, 0));
		Assert.Equal(4, record.GetScore());
		Assert.True(record.NotifyRecordUpdated(0, 12, 0));
		Assert.True(record.IsCompleted());
		Assert.Equal(10, record.GetScore());

		// Only loss times inside 10–20 count.
		SFLoseAchievementTrigger lose = new SFLoseAchievementTrigger { MinTime = 10, MaxTime = 20 };
		Assert.False(lose.NotifyLost(5));
		Assert.False(lose.NotifyLost(25));
		Assert.True(lose.NotifyLost(15));

		// The bite trigger returns true only for a bite from its ItemId whose second argument is
		// false.
		SFSurvivalItemBiteAchievementTrigger bite = new SFSurvivalItemBiteAchievementTrigger { Limit = 2, ItemId = "shark" };
		Assert.False(bite.NotifyItemBite("shark", true));
		Assert.False(bite.NotifyItemBite("fish", false));
		Assert.True(bite.NotifyItemBite("shark", false));

		// With limit 1 the first hit counts and the next one is refused.
		SFSurvivalItemHitAchievementTrigger hit = new SFSurvivalItemHitAchievementTrigger { Limit = 1 };
		Assert.True(hit.NotifyItemHit("fish"));
		Assert.False(hit.NotifyItemHit("fish"));

		// Negative changes and other items are ignored; +5 coins counts, giving a score of 5.
		SFVirtualItemUpdatedAchievementTrigger coins = new SFVirtualItemUpdatedAchievementTrigger { Limit = 20, ItemId = "coins" };
		Assert.False(coins.NotifyVirtualItemUpdated("coins", -5));
		Assert.False(coins.NotifyVirtualItemUpdated("fish_shake", 5));
		Assert.True(coins.NotifyVirtualItemUpdated("coins", 5));
		Assert.Equal(5, coins.GetScore());

		// The cap matches in any slot, and null slots are allowed.
		SFVirtualItemEquipAchievementTrigger wear = new SFVirtualItemEquipAchievementTrigger { ItemName = "cap" };
		Assert.False(wear.NotifyVirtualItemEquiped(new string[] { null, "pirate" }));
		Assert.True(wear.NotifyVirtualItemEquiped(new[] { "cap", null }));
	}

	[Fact]
	public void VerticalFishCountAsAvoidedOnlyEveryEighth()
	{
		Play.Install();
		Play.Do(Play.Game);
		// The round's first harpoon row: all eight leap past the player and dive back, one avoid.
		string log = Play.Do("hold RightButton 0.4", "run 30");
		// Counts log lines: eight fish spawned, none bit, and a single avoid for the whole row.
		Assert.Equal(8, Regex.Matches(log, @"harpoon_fish\(Clone\) has been spawned").Count);
		Assert.DoesNotContain("harpoon_fish(Clone) bite", log);
		Assert.Single(Regex.Matches(log, @"harpoon_fish\(Clone\) has been avoided"));
	}
}
