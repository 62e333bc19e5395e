// Stand-in for the Unity engine's Application, Time, Input, Screen, Debug and PlayerPrefs;
// headless, nothing drawn or heard. Not the engine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27, A = 97, D = 100,
		RightShift = 303, LeftShift, RightControl, LeftControl
	}

	public enum DeviceOrientation { Unknown, LandscapeLeft = 3, LandscapeRight }
	public enum ScreenOrientation { LandscapeLeft = 3, LandscapeRight }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	/// <summary>Levels are the scenes the host registered (EngineHost.RegisterScene); a load happens at the end of the frame.</summary>
	public static class Application
	{
		public static int loadedLevel => Engine.loadedLevel;
		public static string loadedLevelName => Engine.loadedLevelName;
		public static bool isWebPlayer => EngineHost.WebPlayer;
		public static string bundleIdentifier => "com.example.app";

		public static void LoadLevel(int index) { if (Check(index, "")) Engine.pendingLoad = index; }
		public static void LoadLevel(string name) { int i = Index(name); if (Check(i, name)) Engine.pendingLoad = i; }
		public static AsyncOperation LoadLevelAsync(string name)
		{
			int index = Index(name);
			if (!Check(index, name)) return null;
			AsyncOperation op = new AsyncOperation { scene = index };
			Engine.asyncOps.Add(op);
			return op;
		}

		private static int Index(string name) => Engine.scenes.FindIndex(s => s.Key == name);

		private static bool Check(int index, string name)
		{
			if (index >= 0 && index < Engine.scenes.Count) return true;
			Debug.LogError("Level '" + name + "' (" + index + ") couldn't be loaded because it has not been added to the build settings.\nTo add a level to the build settings use the menu File->Build Settings...");
			return false;
		}

		/// <summary>Prints; nothing stops (as in the editor).</summary>
		public static void Quit() => Debug.Log("Application.Quit");

		/// <summary>
		/// Only prints the URL in this stub; Unity opens it with the system's browser or handler.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
		/// <summary>
		/// Only prints the script in this stub; Unity's web player runs it as JavaScript in the
		/// hosting page.
		/// </summary>
		public static void ExternalEval(string script) => Debug.Log("Application.ExternalEval: " + script);
	}

	public static class Time
	{
		private static float _timeScale = 1;

		/// <summary>Game (scaled) seconds since the start; inside FixedUpdate, the fixed step's time.</summary>
		public static float time => (float)(Engine.inFixed ? Engine.fixedTime : Engine.time);
		public static float deltaTime => Engine.inFixed ? fixedDeltaTime : Engine.deltaTime;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get => _timeScale; set => _timeScale = Math.Max(0, value); }
		public static float unscaledDeltaTime => Engine.unscaledDeltaTime;
	}

	/// <summary>Keys and orientation are set by the host (EngineHost.SetKey, EngineHost.DeviceOrientation).</summary>
	public static class Input
	{
		public static bool GetKey(KeyCode key) => Engine.held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => Engine.down.Contains(key);
		public static DeviceOrientation deviceOrientation => EngineHost.DeviceOrientation;
	}

	public static class Screen
	{
		/// <summary>
		/// Always 720 in this stub, while Unity gives the current screen or window height in
		/// pixels.
		/// </summary>
		public static int height => 720;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		/// <summary>The device's sleep setting; a headless host never sleeps, so nothing keeps it.</summary>
		public static int sleepTimeout { set { } }
	}

	/// <summary>Prints to standard output.</summary>
	public static class Debug
	{
		/// <summary>
		/// Always true in this stub, while Unity gives true only in the editor and in development
		/// builds.
		/// </summary>
		public static bool isDebugBuild => true;
		public static void Log(object message) => Write(message);
		/// <summary>
		/// Writes to standard output exactly like Log in this stub, whereas Unity records it as an
		/// error-level message.
		/// </summary>
		public static void LogError(object message) => Write(message);
		private static void Write(object message) => Console.WriteLine(message == null ? "Null" : message.ToString());
	}

	/// <summary>Kept in EngineHost.DataPath/PlayerPrefs.txt: read on first use, written on every change.</summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, object> _data;
		private static string Path => System.IO.Path.Combine(EngineHost.DataPath, "PlayerPrefs.txt");

		private static Dictionary<string, object> Data
		{
			get
			{
				if (_data != null) return _data;
				_data = new Dictionary<string, object>();
				if (!File.Exists(Path)) return _data;
				foreach (string line in File.ReadAllLines(Path))
				{
					string[] part = line.Split('\t');
					if (part.Length != 3) continue;
					string key = Unescape(part[1]), value = Unescape(part[2]);
					_data[key] = part[0] == "i" ? int.Parse(value, CultureInfo.InvariantCulture)
						: part[0] == "f" ? float.Parse(value, CultureInfo.InvariantCulture) : (object)value;
				}
				return _data;
			}
		}

		internal static void Forget() => _data = null;

		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => Data.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		public static bool HasKey(string key) => Data.ContainsKey(key);
		public static void DeleteAll() { Data.Clear(); Save(); }

		private static void Set(string key, object value)
		{
			Data[key] = value;
			Save();
		}

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> p in Data)
			{
				string type = p.Value is int ? "i" : p.Value is float ? "f" : "s";
				string value = p.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(p.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Escape(p.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			Directory.CreateDirectory(EngineHost.DataPath);
			File.WriteAllText(Path, sb.ToString());
		}

		private static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

		private static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}
	}
}
