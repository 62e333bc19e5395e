/*
 * Drives the game end to end through Play's text commands (clicks, key holds, animation events and
 * timed runs), then checks the printed log, scene objects, PlayerPrefs and store balances. Each
 * fact begins with Play.Install, which gives it an empty data folder. Play.Restart relaunches the
 * program on the same data, and the facts use it to check what lasts between runs. Play.Title
 * leaves the program at the title screen, and Play.Game leaves it in a round that waits for the
 * first swing. The facts share static game state, which is why Play turns off parallel test runs.
 */
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Assets.Common.Source;
using Assets.Scripts;
using Soomla;
using Soomla.Store;
using UnityEngine;
using Xunit;

/// <summary>
/// What the game offers, each from the start, through the commands a player types.
/// </summary>
public class GameTests
{
	[Fact]
	public void SplashPlaysItsMusicAndLoadsTheGameOnceWithProgress()
	{
		// The web-player flag is set only around the capture of Install, so only the start sees it
		// and the later commands run without it; the Facebook canvas line is printed during that
		// start.
		EngineHost.WebPlayer = true;
		string page = Play.Capture(Play.Install);
		EngineHost.WebPlayer = false;
		Assert.Contains("[Facebook] Canvas.SetResolution(960, 600, False, 0, CenterHorizontal, Top(0))", page);
		// Logo event 2 is sent twice, yet the single match for "Loading level test" below shows
		// the level is loaded only once.
		string log = Play.Do("orient LandscapeRight", "event Logo 1", "show Logo", "event Logo 2", "event Logo 2", "show", "run 1", "show");

		Assert.Contains("isPlaying = True", log);
		Assert.Contains("ProgressText=", log);
		Assert.Single(Regex.Matches(log, "Loading level test"));
		Assert.Contains("scene: test  screen: LandscapeRight", log);
		Assert.Contains("screens: TheStartScreen", log);
	}

	[Fact]
	public void TitleGoesToTheGameAndTheStoreAndGivesFishShakesOnce()
	{
		Play.Install();
		// On a new install the store already holds five fish shakes before anything is bought.
		string log = Play.Do(Play.Title.Concat(new[] { "click ShopButton", "event Fader 1", "show" }).ToArray());
		Assert.Contains("screens: TheShop", log);
		Assert.Contains("fish_shake=5", log);
		Assert.Contains("screens: TheStartScreen", Play.Do("click StoreExitButton", "event Fader 1", "show"));

		log = Play.Do("click PlayButton", "event Fader 1", "run 0.5", "show");
		Assert.Contains("screens: TheGame", log);
		Assert.Matches("playing: .*Music=(Day|Night)Music", log);
		// The XOR holds only when exactly one of the day and night backgrounds is active.
		Assert.True(Play.Object("DayBackground").activeSelf ^ Play.Object("NightBackground").activeSelf);

		// After a relaunch on the same data the count is still 5, so the starting shakes are given
		// once, not on every run.
		Play.Restart();
		Assert.Contains("fish_shake=5", Play.Do(Play.Title.Append("show").ToArray()));
	}

	[Fact]
	public void PauseStopsTimeAndDimsTheMusicThenResumesRetriesAndResets()
	{
		Play.Install();
		Play.Do(Play.Game);
		// The 0.2 s swing starts the round. Escape then sets the time scale to 0, lowers the music
		// group to −10 on the mixer, and lists the active mission text on the pause screen.
		string log = Play.Do("hold D 0.2", "run 2", "press Escape", "show");
		Assert.Contains("timeScale: 0", log);
		Assert.Contains("TheQuitConfirmation", log);
		Assert.Contains("mixer: music=-10", log);
		Assert.Contains("Text=Survive 10 seconds", log);

		log = Play.Do("click ResumeButton", "show");
		Assert.Contains("timeScale: 1", log);
		Assert.Contains("mixer: music=0", log);

		log = Play.Do("press Escape", "click PauseRetryButton", "run 0.5", "show");
		// Only the text after the last "> " is searched, so the TheGame screen must come from the
		// final show rather than an earlier one in the same log.
		Assert.Contains("screens: TheGame", log.Split("> ").Last());
		Assert.Contains("started=False", log);

		// After the quit, the survive_10 state key exists in PlayerPrefs; ResetAllButton then
		// deletes it.
		Assert.Contains("Application.Quit", Play.Do("press Escape", "click QuitButton"));
		Assert.True(PlayerPrefs.HasKey("Achievement_State_survive_10"));
		Play.Do("click ResetAllButton");
		Assert.False(PlayerPrefs.HasKey("Achievement_State_survive_10"));

		// Two missions left for three panels: the third is hidden.
		foreach (string id in new[] { "survive_10", "avoid_5", "lose_fast", "bites_3", "hits_3" })
		{
			// State 3 is the same value MissionTests writes to mark missions done, and it is
			// written before the relaunch that reads it.
			PlayerPrefs.SetInt("Achievement_State_" + id, 3);
		}
		Play.Restart();
		Play.Do(Play.Game.Append("press Escape").ToArray());
		Assert.False(Play.Object("pausePanel 2").activeSelf);
	}

	[Fact]
	public void SoundTogglesMuteThroughTheMixerAndLastToTheNextRun()
	{
		Play.Install();
		string dbg = Play.Do(Play.Title.Concat(new[] { "click MusicButton", "click SoundButton", "show" }).ToArray());
		// Each toggle mutes its own mixer group to −80.
		Assert.Contains("mixer: music=-80 sound=-80", dbg);

		// Both mutes survive a relaunch, and a second MusicButton click brings only the music
		// group back to 0.
		Play.Restart();
		Assert.Contains("mixer: music=-80 sound=-80", Play.Do(Play.Title.Append("show").ToArray()));
		Assert.Contains("mixer: music=0 sound=-80", Play.Do("click MusicButton", "show"));
	}

	[Fact]
	public void RoundStartsAtTheFirstSwingThenSpawnsCountsAndAlertsTheTopScore()
	{
		Play.Install();
		// A stored best time of 5 is beaten by the 6.5 s round below, which brings up the Top
		// score text.
		KeyValueStorage.SetValue("BestTime", "5");
		// Five seconds pass in the round with no swing: no shark exists and the round has not
		// started.
		string log = Play.Do(Play.Game.Concat(new[] { "run 5", "show" }).ToArray());
		Assert.Empty(Object.FindObjectsOfType(typeof(scr_shark)));
		Assert.Contains("started=False", log);

		// Holding D for half a second is the first swing: the round starts, stamina drops below
		// 100, and the player moves right faster than 1 unit per second.
		log = Play.Do("hold D 0.5", "show");
		Assert.Contains("started=True", log);
		Assert.True(@global.stamina < 100);
		Assert.True(Play.Find<scr_player>().GetComponent<Rigidbody2D>().velocity.x > 1);

		float stamina = @global.stamina;
		log = Play.Do("run 1", "show");
		// Over one second without swinging, stamina recovers by more than 20.
		Assert.True(@global.stamina > stamina + 20);
		log += Play.Do("run 5", "show");
		Assert.Contains("has been spawned", log);
		Assert.Contains("TopScoreText=Top score!", log);
		// The timer counts from the first swing: 0.5 s of hold, then 1 s, then 5 s, makes 6.5 s,
		// so the printed value begins with "6.".
		Assert.Matches("PlayTimer=6\\.", log);
	}

	[Fact]
	public void FishShakeShakesOffAFishForALifeOnceARound()
	{
		Play.Install();
		Play.Do(Play.Game);
		scr_player player = Play.Find<scr_player>();
		Play.Do("hold D 0.3");
		// Waits until at least two fish hang on while the player still has lives, so one shake can
		// remove one fish and leave one.
		Assert.True(Play.Until(() => player.Fish.Count > 1 && @global.lives > 0));
		int lives = @global.lives;

		// One shake adds a life, removes one fish and spends one of the five starting shakes (5 →
		// 4); a second click in the same round is refused.
		string log = Play.Do("click FishShakeButton", "show", "click FishShakeButton");
		Assert.Equal(lives + 1, @global.lives);
		Assert.Single(player.Fish);
		Assert.Contains("FishShakeCount=4", log);
		Assert.Contains("button FishShakeButton is not interactable", log);

		// Retry starts a new round in which the shake can be used again, and the player is looked
		// up again afterwards.
		Play.Do("press Escape", "click PauseRetryButton", "run 0.5", "hold D 0.3");
		player = Play.Find<scr_player>();
		// Taking 3 of the remaining 4 leaves one. The click spends it, so the count shows 0, and
		// the tip manager is then set to force the fish-fry tip.
		StoreInventory.TakeItem("fish_shake", 3);
		Assert.True(Play.Until(() => player.Fish.Count > 0 && @global.lives > 0));
		Assert.Contains("FishShakeCount=0", Play.Do("click FishShakeButton", "show"));
		Assert.True(Play.Find<SFTipManager>().ForceFishFryTip);
	}

	[Fact]
	public void LosingShowsTitleTimesTipAndRankAndKeepsTheBestTime()
	{
		Play.Install();
		Play.Do(Play.Game);
		Play.Lose();
		// On a fresh install with no other scores, the loss shows New Hiscore and rank 1, and the
		// best time becomes this round's timer.
		string log = Play.Do("show");

		Assert.Contains("BestTimeTitle=New Hiscore!", log);
		Assert.Contains("RankText=1", log);
		Assert.Equal(@global.timer, @global.GetBestTime());
		Assert.Equal("" + @global.timer, Play.Find<scr_loseUI>().CurrentTimeText.text);
		// The tip shown comes from the server parameters' tip list and exactly one lose title is
		// active; once the round is lost, the rope is no longer kinematic.
		Assert.Contains(Play.Find<scr_loseUI>().tipsText.text, @global.GetServerParams().Tips);
		Assert.Single(Play.Find<scr_loseUI>().titles, t => t.activeSelf);
		Assert.True(Play.Find<scr_player>().rope.isKinematic == false);
	}

	[Fact]
	public void CompletedMissionsAreShownRewardedAfterLosingAndReplaced()
	{
		Play.Install();
		Play.Do(Play.Game);
		Play.Lose();
		// survive_10 is completed but still pending when the lose screen opens, and the coin
		// balance is noted before any reward is paid.
		var pending = SFBaitAchievementsManager.Instance.GetPendingCompletedAchievements().ToList();
		Assert.Contains(pending, a => a.GetId() == "survive_10");
		int coins = StoreInventory.GetItemBalance("coins");

		// LoseScreen event 2 shows the first pending mission's description. Event 4 is sent once
		// per pending mission and pays each reward, so the balance grows by the sum of their
		// quantities.
		string log = Play.Do("event LoseScreen 2", "show");
		Assert.Contains("Text=" + pending[0].GetDescription(), log);
		foreach (var unused in pending)
		{
			log = Play.Do("event LoseScreen 4", "show");
		}

		Assert.Equal(coins + pending.Sum(a => a.GetReward().GetQuantity()), StoreInventory.GetItemBalance("coins"));
		// The lose music plays 1.5 s later. The last show has an empty pending list, refreshed
		// missions that include bites_3, and survive_10's completion, which is stored in
		// PlayerPrefs under a string that begins with "ID;".
		Assert.Contains("Music=snd_lose", Play.Do("run 1.5", "show"));
		Assert.Contains("pending: \n", log.Replace("\r", ""));
		Assert.Contains("missions: ", log);
		Assert.Contains("bites_3", log);
		Assert.Contains("Achievement_Completed survive_10", log);
		Assert.StartsWith("ID;", PlayerPrefs.GetString("Achievement_Completed"));
	}

	[Fact]
	public void StoreBuysUpgradesEquipsAndRestoresTheDollAndPages()
	{
		Play.Install();
		Play.Do(Play.Title);
		StoreInventory.GiveItem("coins", 400);
		string log = Play.Do("click ShopButton", "event Fader 1", "click StoreShopButton", "run 2",
			"click FishShake/ShopBuyButton", "click Cap/ShopBuyButton", "click Cap/ShopEquipButton", "show");
		// Buying one shake takes the five from install to 6, and a second later the in-round
		// fish-fry counter shows 6 as well.
		Assert.Contains("fish_shake=6", log);
		Assert.Contains("FishFryCount=6", Play.Do("run 1", "show"));
		Assert.Contains("hat_cap=1 (equipped)", log);
		// Equipping the cap puts a clone of its prefab on the paperdoll, and after the relaunch
		// below the same hat is found equipped again.
		Assert.Equal("cap(Clone)", Play.Find<SFPaperdoll>().GetEquipedHat().name);
		Color page = Play.Object("Background").GetComponent<MeshRenderer>().sharedMaterial.GetColor("_Color");
		// The page tint is checked as one sum: r − 0.9 + g − 0.6 + 0.2 − b must lie within ±0.01
		// of zero, which holds for (0.9, 0.6, 0.2).
		Assert.InRange(page.r - 0.9f + page.g - 0.6f + 0.2f - page.b, -0.01f, 0.01f);

		// The 400 coins pay for the shake, the cap, one stamina level and one extra-fish level,
		// and the 40 left are too few for the second extra-fish level, which brings up the
		// not-enough message.
		log = Play.Do("press Escape", "click StoreUpgradeButton", "run 2", "click Stamina/UpgradeUpgradeButton", "click ExtraFish/UpgradeUpgradeButton", "click ExtraFish/UpgradeUpgradeButton", "show");
		Assert.Equal(1, SFShopManager.GetGoodUpgradeLevel("stamina"));
		Assert.Contains("Name=Stamina", log);
		Assert.Contains("coins=40", log);
		Assert.Contains("NotEnoughText=Not enough coins!", log);

		log = Play.Do("click NotEnoughCoinsBackButton", "press Escape", "click FreeCoinsButton", "run 2", "show");
		Assert.True(Play.Object("CoinPacks").activeSelf);

		// After a relaunch the bought upgrades apply in a round: stamina is 110 and the maximum is
		// four lives.
		Play.Restart();
		Play.Do(Play.Title);
		Assert.Equal("cap(Clone)", Play.Find<SFPaperdoll>().GetEquipedHat().name);
		Play.Do("click PlayButton", "event Fader 1", "run 0.5");
		Assert.Equal(110, @global.stamina);
		Assert.Equal(4, @global.maxlives);
	}

	[Fact]
	public void TipAfterALossOffersTheUpgradeAndTheCloseButtonHidesIt()
	{
		Play.Install();
		Play.Do(Play.Game);
		Play.Lose();
		SFTipManager tips = Play.Find<SFTipManager>();
		// The fish-fry tip is forced so that the lose screen's tip offers the upgrade. Without
		// coins, TipBuyButton shows the not-enough message and the tip stays visible.
		tips.ForceFishFryTip = true;

		string log = Play.Do("event LoseScreen 1", "run 0.2", "click TipBuyButton", "show");
		Assert.Contains("UpgradeText=ONCE IT BITES YOU", log);
		Assert.True(tips.TipsUI.GetBool("Visible"));
		Assert.Contains("NotEnoughText=Not enough coins!", log);

		// With 500 more coins the purchase succeeds and the fish-shake balance reads 10.
		// Dismissing the message box closes the tip panel within a second.
		StoreInventory.GiveItem("coins", 500);
		log = Play.Do("click NotEnoughCoinsBackButton", "click TipBuyButton", "show");
		Assert.Contains("Message=Purchase Succesful!", log);
		Assert.Contains("fish_shake=10", log);
		Play.Do("click GenericMessageBox", "run 1");
		Assert.False(tips.TipsUI.gameObject.activeSelf);
	}

	[Fact]
	public void ClickedOfferIsRewardedOnceItsAppIsInstalled()
	{
		Play.Install();
		string log = Play.Do(Play.Title.Concat(new[] { "click ShopButton", "event Fader 1", "run 1.5", "click StoreGetMoreCoinsButton", "run 1", "click Puzzles/OfferButton" }).ToArray());
		// Clicking the offer opens its URL.
		Assert.Contains("Application.OpenURL: https://apps.example/puzzle", log);

		// The offer's package is installed, and back in a round the check pays 50 coins and shows
		// the earned message. The shop still shows 50 later, so the reward is not paid twice.
		log = Play.Do("install com.example.puzzle", "click StoreExitButton", "event Fader 1", "click PlayButton", "event Fader 1", "run 1.5", "show");
		Assert.Contains("coins=50", log);
		Assert.Contains("Message=You earned 50 coins for installing Puzzles!", log);
		Assert.Contains("coins=50", Play.Do("click OkButton", "press Escape", "click PauseShopButton", "event Fader 1", "run 1.5", "show"));
	}

	[Fact]
	public void SocialButtonsLogInThenPostTheSurvivalTime()
	{
		Play.Install();
		Play.Do(Play.Game);
		Play.Lose();
		// Before LoseScreen event 1 the Facebook button is not interactable. After the event, one
		// click logs in and posts the survival time followed by a double-prime mark, and Twitter
		// posts too.
		string log = Play.Do("click FacebookButton", "event LoseScreen 1", "click FacebookButton", "click TwitterButton");

		Assert.Contains("button FacebookButton is not interactable", log);
		Assert.Contains("FACEBOOK logged in", log);
		Assert.Contains("FACEBOOK story posted: message \"I survived for " + @global.timer + "″", log);
		Assert.Contains("TWITTER story posted", log);
	}

	[Fact]
	public void LeaderBoardButtonPostsTheBestTimeAndShowsTheBoard()
	{
		Play.Install();
		KeyValueStorage.SetValue("BestTime", "12.5");
		// A best time of 12.5 s is reported as 12500 (a factor of 1000) to the default board id.
		string log = Play.Do(Play.Title.Append("click LeaderBoardsButton").ToArray());

		Assert.Contains("12500", log);
		Assert.Contains("LEADERBOARD_ID_PLACEHOLDER", log);
	}

	[Fact]
	public void ServerParamsComeFromTheConfigElseTheDefaults()
	{
		Play.Install();
		// ParamNumTips is 2 but only ParamTip1 is set, and the tips come out as that one tip;
		// MaxCoinSpawnTime has no key and comes out as 15.
		KeyValueStorage.SetValue("ParamNumTips", "2");
		KeyValueStorage.SetValue("ParamTip1", "Swing early!");
		KeyValueStorage.SetValue("ParamMinCoinSpawnTime", "4.5");
		KeyValueStorage.SetValue("ParamLeaderBoardId", "board_2");
		Play.Do(Play.Game);

		SFServerParamsBait config = @global.GetServerParams();
		Assert.Equal(new[] { "Swing early!" }, config.Tips);
		Assert.Equal(4.5f, config.MinCoinSpawnTime);
		Assert.Equal("board_2", config.LeaderBoardId);
		Assert.Equal(15f, config.MaxCoinSpawnTime);
		Play.Lose();
		Assert.Equal("Swing early!", Play.Find<scr_loseUI>().tipsText.text);
	}

	[Fact]
	public void DebugLogsPrintFormattedAndObeyConfigure()
	{
		Play.Install();
		// Info lines carry the calling class and method. With logMessages off, info lines are
		// dropped but errors still print; turnOffEverything drops errors too.
		string log = Play.Capture(() =>
		{
			SFDebug.Log("hello");
			SFDebug.Configure(logMessages: false);
			SFDebug.Log("hidden");
			SFDebug.LogError("broken");
			SFDebug.Configure(turnOffEverything: true);
			SFDebug.LogError("silent");
			SFDebug.Configure();
		});

		Assert.Matches(@"\[INFO\]</b> GameTests DebugLogsPrintFormattedAndObeyConfigure\(\)</color><b>  hello", log);
		Assert.Contains("[ERROR]</b> GameTests", log);
		Assert.DoesNotContain("hidden", log);
		Assert.DoesNotContain("silent", log);
	}

	[Fact]
	public void ListsScrollAndExpandAndTheSceneryMoves()
	{
		Play.Install();
		// Dragging the coin-pack list by 30 moves its first pack up by exactly 30, and a tap
		// expands the tapped pack.
		Play.Do(Play.Title.Concat(new[] { "click ShopButton", "event Fader 1", "click BuyCoinsButton", "run 2" }).ToArray());
		RectTransform first = Play.Object("CoinPack30").GetComponent<RectTransform>();
		float top = first.anchoredPosition.y;
		Play.Do("drag CoinPacks 30", "tap CoinPack40");
		Assert.Equal(top + 30, first.anchoredPosition.y);
		Assert.True(Play.Object("CoinPack40").GetComponent<Animator>().GetBool("IsExpanded"));

		Play.Do("press Escape", "click StoreUpgradeButton", "run 2", "tap Stamina/Name", "run 0.5");
		// The Stamina entry is found by its text because several objects are named Name, and
		// tapping it expands its animator. Contracting after the ExtraFish tap must not throw
		// during the next half second.
		Assert.True(EngineHost.AllObjects().Single(o => o.name == "Name" && o.GetComponent<UnityEngine.UI.Text>().text == "Stamina").GetComponentInParent<Animator>().GetBool("IsExpanded"));
		Play.Do("tap ExtraFish/Name");
		Play.Find<SFExpandableList>().ContractExpandedElement();
		Assert.DoesNotContain("Exception", Play.Do("run 0.5"));

		// In the round the frame rate is 59 or 60, the water texture scrolls past 0.2 in about 3
		// s, and the rope line mesh has 6 vertices.
		string log = Play.Do("press Escape", "press Escape", "run 1", "click PlayButton", "event Fader 1", "hold D 0.3", "run 3", "show");
		Assert.Matches("Fps=fps: (59|60)", log);
		Assert.True(Play.Object("Water").GetComponent<MeshRenderer>().material.mainTextureOffset.x > 0.2f);
		Assert.Equal(6, Play.Object("RopeLine").GetComponent<MeshFilter>().mesh.vertices.Length);
		Transform sun = Play.Object("Sun").transform, fin = Play.Object("SharkFin").transform;
		// The sun, moved to the origin, is at (4, 4, 0) a second later, while the shark fin moves
		// but stays within ±5.5 on x.
		sun.position = Vector3.zero;
		float x = fin.position.x;
		Play.Do("run 1");
		Assert.Equal(new Vector3(4, 4, 0), sun.position);
		Assert.NotEqual(x, fin.position.x);
		Assert.InRange(fin.position.x, -5.5f, 5.5f);
	}

	[Fact]
	public void VungleManifestToolsIsAManifestToolThatChangesNothing()
	{
		// As Soomla's editor does: each public, creatable manifest tool in the game is made.
		object[] tools = typeof(scr_system).Assembly.GetTypes()
			.Where(t => t.IsPublic && !t.IsAbstract && typeof(ISoomlaManifestTools).IsAssignableFrom(t) && t.GetConstructor(System.Type.EmptyTypes) != null)
			.Select(System.Activator.CreateInstance).ToArray();
		// Exactly one of the created tools is the one from the Soomla.Vungle namespace, and it
		// declares no public instance methods of its own.
		object vungle = Assert.Single(tools, t => t is Soomla.Vungle.VungleManifestTools);
		Assert.Empty(vungle.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly));
	}
}
