using System.Globalization;
using Soomla;
using UnityEngine;

/// <summary>
/// Tunable parameters, read from the stored configuration (the key/value storage) when the object is
/// created. A key the configuration does not hold, or holds in a form that does not parse, leaves
/// the field's default.
/// </summary>
public class SFServerParams : MonoBehaviour
{
	protected void Awake()
	{
		LoadParamsFromConfig();
	}

	/// <summary>
	/// Subclasses read their fields here with GetValue.
	/// </summary>
	public virtual void LoadParamsFromConfig()
	{
		SFDebug.Log("Loading " + GetType().Name + " from the stored config.");
	}

	protected void GetValue(string key, ref float value)
	{
		float parsed;
		if (float.TryParse(KeyValueStorage.GetValue(key), NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
		{
			value = parsed;
		}
	}

	protected void GetValue(string key, ref int value)
	{
		int parsed;
		if (int.TryParse(KeyValueStorage.GetValue(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed))
		{
			value = parsed;
		}
	}

	protected void GetValue(string key, ref string value)
	{
		string stored = KeyValueStorage.GetValue(key);
		if (!string.IsNullOrEmpty(stored))
		{
			value = stored;
		}
	}
}
