// Stand-in for Soomla's key/value storage: a plain local replacement that keeps the values in a
// JSON file under UnityEngine.EngineHost.DataPath. Not the vendor's code.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Soomla
{
	/// <summary>
	/// String values by key, kept in "KeyValueStorage.json" in the host's data folder, so they last
	/// from one run to the next. Every call reads the file; every set writes it.
	/// </summary>
	public static class KeyValueStorage
	{
		/// <summary>
		/// The value stored under key, or null when there is none.
		/// </summary>
		public static string GetValue(string key)
		{
			string value;
			return Load().TryGetValue(key, out value) ? value : null;
		}

		/// <summary>
		/// Stores val under key.
		/// </summary>
		public static void SetValue(string key, string val)
		{
			Dictionary<string, string> values = Load();
			values[key] = val;
			File.WriteAllText(FilePath(), JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
		}

		private static string FilePath()
		{
			return Path.Combine(EngineHost.DataPath, "KeyValueStorage.json");
		}

		private static Dictionary<string, string> Load()
		{
			string path = FilePath();
			return File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
		}
	}
}
