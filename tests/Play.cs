using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the start (example/) in this process, as its standard input would, each install in a
/// data folder of its own.
/// </summary>
public static class Play
{
	/// <summary>
	/// The splash played through to the title screen.
	/// </summary>
	public static readonly string[] Title = { "event Logo 1", "event Logo 2", "run 1" };

	/// <summary>
	/// From the title into a round, waiting for the first swing.
	/// </summary>
	public static readonly string[] Game = Title.Concat(new[] { "click PlayButton", "event Fader 1", "run 0.5" }).ToArray();

	public static string Folder;

	/// <summary>
	/// A new install: an empty data folder, then the start.
	/// </summary>
	public static void Install()
	{
		Folder = Directory.CreateTempSubdirectory("game").FullName;
		Restart();
	}

	/// <summary>
	/// The program started again on the same data, its static state as a new process has it.
	/// </summary>
	public static void Restart()
	{
		typeof(SFScreenSelection).GetField("_firstTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
		typeof(SFTipManager).GetField("GameRated", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		@global.started = @global.gamePaused = false;
		@global.timer = @global.coins = 0;
		@global.lives = 3;
		@global.fish_attack_time = -2;
		Soomla.Profile.SoomlaProfile.Logout(Soomla.Profile.Provider.FACEBOOK);
		Soomla.Profile.SoomlaProfile.Logout(Soomla.Profile.Provider.TWITTER);
		EngineHost.DataPath = Folder;
		Scenes.Start();
	}

	/// <summary>
	/// Runs the commands; returns what the start printed, log lines included.
	/// </summary>
	public static string Do(params string[] commands)
	{
		return Capture(() =>
		{
			foreach (string command in commands)
			{
				Console.WriteLine(Program.Execute(command));
			}
		});
	}

	/// <summary>
	/// What the action prints.
	/// </summary>
	public static string Capture(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			action();
		}
		finally
		{
			Console.SetOut(console);
		}
		return output.ToString();
	}

	/// <summary>
	/// Runs the game a tenth of a second at a time until the condition holds (at most the given
	/// seconds of game time).
	/// </summary>
	public static bool Until(Func<bool> condition, float seconds = 120)
	{
		for (float time = 0; time < seconds; time += 0.1f)
		{
			if (condition())
			{
				return true;
			}
			Do("run 0.1");
		}
		return condition();
	}

	/// <summary>
	/// Swings once and waits until the round is lost.
	/// </summary>
	public static string Lose()
	{
		string log = Do("hold D 0.2");
		Assert.True(Until(() => Find<scr_loseUI>().CurrentTimeText.text != ""));
		return log;
	}

	public static T Find<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	public static GameObject Object(string name)
	{
		return EngineHost.AllObjects().First(o => o.name == name);
	}
}
