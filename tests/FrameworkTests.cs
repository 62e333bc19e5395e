/*
 * Xunit tests that play the game through Play: each starts with Play.Install, then advances time
 * or gives input with Play.Do commands such as "run", "hold" and "click". They check the
 * framework's timers and animators under scaled and unscaled time, the game-state handlers across
 * pause and resume, the mapped movement inputs and the level loader's callback.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's framework: timers and animators, the time keeping, the button handler and the level
/// loader.
/// </summary>
public class FrameworkTests
{
	[Fact]
	public void AnimatorEndsExactlyAtItsTargetAndTimersWaitForTheirDelayInTheirTime()
	{
		Play.Install();
		List<float> values = new List<float>();
		int fired = 0, firedUnscaled = 0;
		SFTimerManager timers = SFTimerManager.GetInstance();
		timers.AddAnimator(0f, 7f, 0.5f, values.Add, 0f, "default", false);
		timers.AddTimer(0.3f, () => fired++, false);
		timers.AddTimer(0.3f, () => firedUnscaled++, true);

		Play.Do("run 0.25");
		Assert.Equal(0, fired);
		// Worked through: after run 0.25 the scaled timer has 0.25 of its 0.3 s. With timeScale 0
		// for 0.5 s it gains nothing, while the unscaled one reaches 0.75 and fires. At scale 1
		// for 0.5 s more the scaled one reaches 0.75 and fires.
		Time.timeScale = 0;
		Play.Do("run 0.5");
		Assert.Equal(0, fired);
		Assert.Equal(1, firedUnscaled);
		Time.timeScale = 1;
		Play.Do("run 0.5");

		Assert.Equal(1, fired);
		Assert.Equal(7f, values[values.Count - 1]);
		// The first 7 is also the last value, so the animator does not reach its target early and
		// then repeat it.
		Assert.Equal(values.Count - 1, values.FindIndex(v => v == 7f));
		Assert.True(values[0] > 0f && values[0] < 1f);
	}

	[Fact]
	public void PauseReachesTheGameStateHandlersAsNotRunning()
	{
		Play.Install();
		Play.Do(Play.Game);
		List<bool> states = new List<bool>();
		SFTimeKeeping.GetInstance().AddOnGameStateChangedHandler(states.Add);

		Play.Do("hold LeftButton 0.2", "click PauseButton", "click ResumeButton");

		// Three calls in this order, with the pause giving the false.
		Assert.Equal(new[] { true, false, true }, states);
		Assert.True(@global.started);
	}

	[Fact]
	public void MappedButtonIsDownWhileItsKeyIsHeldOrItIsPressed()
	{
		Play.Install();
		Play.Do(Play.Game);
		Rigidbody2D body = Play.Find<scr_player>().GetComponent<Rigidbody2D>();
		foreach ((string input, float way) in new[] { ("D", 1f), ("A", -1f), ("RightButton", 1f), ("LeftButton", -1f) })
		{
			float speed = body.velocity.x;
			Play.Do("hold " + input + " 0.2");
			// Multiplying by way lets one check cover both directions: D and RightButton must
			// raise x velocity, A and LeftButton must lower it.
			Assert.True((body.velocity.x - speed) * way > 1, input + " pushes its way while down");
			float stamina = @global.stamina;
			Play.Do("run 0.2");
			// Stamina rising over 0.2 s with nothing held is taken as the sign that the input is
			// up again.
			Assert.True(@global.stamina > stamina, input + " is up once let go");
		}
	}

	[Fact]
	public void LevelLoaderCountsTheLoadedLevelAsUpUnlessAskedToReload()
	{
		Play.Install();
		Play.Do(Play.Title);
		int loaded = 0;
		SFLevelLoader loader = SFLevelLoader.Instance;
		loader.StartCoroutine(loader.LoadLevelAsync("test", false, () => loaded++));
		// The callback has already run when StartCoroutine returns, before any frame, because
		// "test" counts as loaded and reload is false.
		Assert.Equal(1, loaded);

		GameObject title = Play.Object("TheStartScreen");
		// The log joins what is captured while the reload starts with what Play.Do returns over
		// 0.5 s of running, and the reload must have removed the title object.
		string log = Play.Capture(() => loader.StartCoroutine(loader.LoadLevelAsync("test", true, () => loaded++))) + Play.Do("run 0.5");
		Assert.Equal(2, loaded);
		Assert.Contains("Loading level test", log);
		Assert.True(title == null);
	}
}
