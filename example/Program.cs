/*
 * Runs the game from a text script instead of a real host. Main starts the scenes and passes each
 * non-blank line of standard input to Execute, echoing the line after "> " and printing the
 * answer. Execute splits the line on spaces and switches on the first word. Each command becomes
 * EngineHost calls (keys, pointer events, frames, orientation) or a text report from Show or
 * Inspect. Objects are found by name through Find, and an ArgumentException from it or from enum
 * parsing becomes the answer, so a bad name does not stop the loop.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does the host's part (scenes, frames, input, animation events) and reads one command
/// a line from standard input.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		// "webplayer": started as the web player build.
		EngineHost.WebPlayer = args.Contains("webplayer");
		Scenes.Start();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// Blank or whitespace-only lines get no echo and no answer.
			if (line.Trim().Length > 0)
			{
				Console.WriteLine("> " + line.Trim());
				Console.WriteLine(Execute(line));
			}
		}
	}

	/// <summary>
	/// Runs one command and returns what it answers.
	/// </summary>
	public static string Execute(string line)
	{
		// RemoveEmptyEntries keeps arguments in place despite extra spaces: "hold  Space   2"
		// still gives Space and 2 as words 1 and 2.
		string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		string argument = words.Length > 1 ? words[1] : null;
		try
		{
			// Main never passes a blank line, so words has at least one entry here.
			switch (words[0])
			{
				case "run":
					// The time is printed with two decimals in invariant culture, e.g. "time
					// 3.50".
					EngineHost.Run(Number(argument));
					return "time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture);
				case "hold":
					return Hold(argument, Number(words[2]));
				case "press":
					// The key is down for one Step and up for the following Step, so both a down
					// frame and an up frame are run.
					EngineHost.SetKey(Key(argument), true);
					EngineHost.Step();
					EngineHost.SetKey(Key(argument), false);
					EngineHost.Step();
					return "pressed " + argument;
				case "click":
					return Click(argument);
				case "event":
					return Scenes.FireEvent(Find(argument), int.Parse(words[2]));
				case "tap":
					// Down and up both happen before the single Step.
					EngineHost.PointerDown(Find(argument));
					EngineHost.PointerUp(Find(argument));
					EngineHost.Step();
					return "tapped " + argument;
				case "drag":
					// Only vertical drags are possible: the third word is the y offset and x is
					// always 0.
					EngineHost.Drag(Find(argument), new Vector2(0, Number(words[2])));
					EngineHost.Step();
					return "dragged " + argument;
				case "orient":
					// The orientation name is matched case-insensitively; one Step runs before
					// Screen.orientation is reported.
					EngineHost.DeviceOrientation = (DeviceOrientation)Enum.Parse(typeof(DeviceOrientation), argument, true);
					EngineHost.Step();
					return "screen " + Screen.orientation;
				case "install":
					// SFOfferManager.CheckForInstalledOffers asks InstalledApps, so this is how an
					// offer's app becomes installed.
					InstalledApps.Install(argument);
					return "installed " + argument;
				case "show":
					return argument == null ? Show() : Inspect(Find(argument));
				default:
					return "unknown command: " + words[0];
			}
		}
		catch (ArgumentException e)
		{
			// E.g. "no object X" from Find, or the parse error for an unknown key or orientation
			// name.
			return e.Message;
		}
	}

	private static float Number(string text)
	{
		// Invariant culture makes "0.5" parse with a dot whatever the machine's locale.
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	private static KeyCode Key(string name)
	{
		// Case-insensitive, so "space" gives KeyCode.Space.
		return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
	}

	/// <summary>
	/// Holds a key, or presses an on-screen button of that name, for the given seconds.
	/// </summary>
	private static string Hold(string name, float seconds)
	{
		// An active object with that name wins over a key. When the only object with that name is
		// inactive, the name is parsed as a key instead and throws if it is not a KeyCode.
		GameObject button = EngineHost.AllObjects().FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		if (button != null)
		{
			EngineHost.PointerDown(button);
			EngineHost.Run(seconds);
			EngineHost.PointerUp(button);
		}
		else
		{
			EngineHost.SetKey(Key(name), true);
			EngineHost.Run(seconds);
			EngineHost.SetKey(Key(name), false);
		}
		// The extra Step after the release lets a frame run with the button or key up.
		EngineHost.Step();
		return "held " + name + " for " + seconds + "s";
	}

	private static string Click(string name)
	{
		Button button = Find(name).GetComponent<Button>();
		// Find can return an inactive object when no active one matches, so an inactive or
		// non-button object is reported in a message instead of clicked.
		if (button == null || !button.gameObject.activeInHierarchy)
		{
			return "no active button " + name;
		}
		if (!button.interactable)
		{
			return "button " + name + " is not interactable";
		}
		EngineHost.PointerClick(button.gameObject);
		EngineHost.Step();
		return "clicked " + name;
	}

	/// <summary>
	/// An object by name, preferring active ones; "A/B" is the B under an object named A or showing
	/// the text A (a store row by its item's name).
	/// </summary>
	private static GameObject Find(string name)
	{
		// Only the first two parts are used. For "Fish Shake/BuyButton", it takes the objects
		// named "Fish Shake" or showing that text, then their descendants named BuyButton,
		// inactive ones included.
		string[] path = name.Split('/');
		// Ordering by activeInHierarchy descending puts active matches first, and the first of
		// those is taken.
		GameObject found = EngineHost.AllObjects().Where(o => o.name == path[0] || Shows(o, path[0]))
			.SelectMany(o => path.Length == 1 ? new[] { o } : o.GetComponentsInChildren<Transform>(true).Where(t => t.name == path[1]).Select(t => t.gameObject))
			.OrderByDescending(o => o.activeInHierarchy).FirstOrDefault();
		if (found == null)
		{
			throw new ArgumentException("no object " + name);
		}
		return found;
	}

	private static bool Shows(GameObject gameObject, string text)
	{
		// Only Text components that are direct children count, so a row matches on its own label
		// and not on text nested deeper.
		return gameObject.GetComponentsInChildren<Text>(true).Any(t => t.transform.parent == gameObject.transform && t.text == text);
	}

	/// <summary>
	/// The loaded scene, active screens, active texts, the round's figures, balances, missions and
	/// statistics.
	/// </summary>
	public static string Show()
	{
		StringBuilder text = new StringBuilder();
		text.AppendLine("scene: " + Application.loadedLevelName + "  screen: " + Screen.orientation + "  time: " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + "  timeScale: " + Time.timeScale);
		SFScreenSelection screens = UnityEngine.Object.FindObjectOfType<SFScreenSelection>();
		if (screens != null)
		{
			GameObject[] all = { screens.TheStartScreen, screens.TheGame, screens.TheShop, screens.TheQuitConfirmation, screens.GenericMessageBox };
			text.AppendLine("screens: " + string.Join(", ", all.Where(s => s.activeInHierarchy).Select(s => s.name)));
		}
		text.AppendLine("texts: " + string.Join(" | ", EngineHost.AllObjects().Where(o => o.activeInHierarchy)
			.Select(o => o.GetComponent<Text>()).Where(t => t != null && t.enabled && !string.IsNullOrEmpty(t.text))
			.Select(t => t.name + "=" + t.text.Replace("\n", " "))));
		SFAudioMixer mixer = UnityEngine.Object.FindObjectOfType<SFAudioMixer>();
		float music = 0, sound = 0;
		// The mixer line is written only when both exposed parameters could be read.
		if (mixer != null && mixer.audioMixer.GetFloat("MusicVolume", out music) && mixer.audioMixer.GetFloat("SoundVolume", out sound))
		{
			text.AppendLine("mixer: music=" + music + " sound=" + sound);
		}
		text.AppendLine("playing: " + string.Join(", ", EngineHost.AllObjects().Where(o => o.activeInHierarchy)
			.SelectMany(o => o.GetComponents<AudioSource>()).Where(a => a.isPlaying).Select(a => a.name + "=" + a.clip.name)));
		// Invariant culture is used and stamina is rounded to a whole number.
		text.AppendLine(string.Format(CultureInfo.InvariantCulture, "round: started={0} lives={1}/{2} stamina={3:0} timer={4} coins={5} best={6}",
			@global.started, @global.lives, @global.maxlives, @global.stamina, @global.timer, @global.coins, @global.GetBestTime()));
		if (scr_player.pref_player)
		{
			text.AppendLine("player: " + scr_player.pref_player.position);
		}
		SFShopManager shop = UnityEngine.Object.FindObjectOfType<SFShopManager>();
		if (shop != null)
		{
			// Only items with a positive balance are listed after the coins.
			text.AppendLine("balances: coins=" + SFShopManager.GetItemBalance(SFShopManager.CoinsId) + string.Concat(shop.GetComponentsInChildren<SFShopItem>(true)
				.Where(i => SFShopManager.GetItemBalance(i.Id) > 0)
				.Select(i => ", " + i.Id + "=" + SFShopManager.GetItemBalance(i.Id) + (SFShopManager.IsItemEquipped(i.Id) ? " (equipped)" : ""))));
		}
		if (UnityEngine.Object.FindObjectOfType<SFBaitAchievementsManager>() != null)
		{
			text.AppendLine("missions: " + string.Join(" | ", SFBaitAchievementsManager.Instance.GetActiveAchievements()
				.Select(a => a.GetId() + " " + a.GetProgression())));
			text.AppendLine("pending: " + string.Join(" | ", SFBaitAchievementsManager.Instance.GetPendingCompletedAchievements().Select(a => a.GetId())));
		}
		SFStatisticsManager statistics = UnityEngine.Object.FindObjectOfType<SFStatisticsManager>();
		// Append, not AppendLine, so the report has no trailing newline.
		text.Append("statistics: " + (statistics == null ? "" : string.Join(" | ", statistics.Records)));
		return text.ToString();
	}

	/// <summary>
	/// Its position and its components' public fields, as an inspector would.
	/// </summary>
	public static string Inspect(GameObject target)
	{
		StringBuilder text = new StringBuilder();
		text.AppendLine(target.name + " active=" + target.activeInHierarchy + " position=" + target.transform.position);
		foreach (Component component in target.GetComponents<Component>())
		{
			text.AppendLine("  " + component.GetType().Name);
			IEnumerable<MemberInfo> members = component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
			// For the engine's own component types, public properties are listed instead of
			// fields. Properties declared on Component or Object and indexers are skipped.
			if (component.GetType().Assembly == typeof(GameObject).Assembly)
			{
				members = component.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
					.Where(p => p.DeclaringType != typeof(Component) && p.DeclaringType != typeof(UnityEngine.Object) && p.GetIndexParameters().Length == 0);
			}
			foreach (MemberInfo member in members)
			{
				object value = member is FieldInfo field ? field.GetValue(component) : ((PropertyInfo)member).GetValue(component);
				if (value is UnityEngine.Object unityObject)
				{
					// Unity's bool conversion is false for a destroyed or unassigned object, so
					// that case is written as "null".
					value = unityObject ? unityObject.name : "null";
				}
				// A string-to-bool dictionary is written one entry per line, without the member's
				// name.
				if (value is IReadOnlyDictionary<string, bool> parameters)
				{
					text.Append(string.Concat(parameters.Select(p => "    " + p.Key + " = " + p.Value + Environment.NewLine)));
					continue;
				}
				text.AppendLine("    " + member.Name + " = " + value);
			}
		}
		// TrimEnd drops the last line break.
		return text.ToString().TrimEnd();
	}
}
