using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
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
		Time.timeScale = 0;
		Play.Do("run 0.5");
		Assert.Equal(0, fired);
		Assert.Equal(1, firedUnscaled);
		Time.timeScale = 1;
		Play.Do("run 0.5");

		Assert.Equal(1, fired);
		Assert.Equal(7f, values[values.Count - 1]);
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

		Play.Do("hold LeftButton 0.2", "press Escape", "press Escape");

		Assert.Equal(new[] { true, false, true }, states);
		Assert.True(@global.started);
	}

	[Fact]
	public void MappedButtonIsDownWhileItsKeyIsHeldOrItIsPressed()
	{
		Play.Install();
		Button left = new GameObject("Left").AddComponent<Button>();
		Button right = new GameObject("Right").AddComponent<Button>();
		SFButtonHandler handler = new SFButtonHandler { Buttons = new[] { left, right } };
		handler.SetupButtons();
		handler.SetMapping(left, KeyCode.A, false, false);
		handler.SetMapping(right, KeyCode.D, true, false);

		EngineHost.SetKey(KeyCode.A, true);
		EngineHost.SetKey(KeyCode.D, true);
		EngineHost.Step();
		List<int> down = new List<int>();
		handler.CheckInput(down);
		Assert.True(handler.IsButtonDown(left));
		Assert.False(handler.IsButtonDown(right));
		Assert.Equal(new[] { 0 }, down);

		EngineHost.SetKey(KeyCode.A, false);
		EngineHost.PointerDown(right.gameObject);
		EngineHost.Step();
		handler.CheckInput(new List<int>());
		Assert.False(handler.IsButtonDown(left));
		Assert.True(handler.IsButtonDown(right));
		EngineHost.PointerUp(right.gameObject);
		handler.CheckInput(new List<int>());
		Assert.False(handler.IsButtonDown(right));
	}

	[Fact]
	public void LevelLoaderCountsTheLoadedLevelAsUpUnlessAskedToReload()
	{
		Play.Install();
		Play.Do(Play.Title);
		int loaded = 0;
		SFLevelLoader loader = SFLevelLoader.Instance;
		loader.StartCoroutine(loader.LoadLevelAsync("test", false, () => loaded++));
		Assert.Equal(1, loaded);

		GameObject title = Play.Object("TheStartScreen");
		string log = Play.Capture(() => loader.StartCoroutine(loader.LoadLevelAsync("test", true, () => loaded++))) + Play.Do("run 0.5");
		Assert.Equal(2, loaded);
		Assert.Contains("Loading level test", log);
		Assert.True(title == null);
	}
}
