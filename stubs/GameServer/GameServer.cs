// Stand-in for the game maker's server (its country request); a plain stand-in, not the server:
// no network, it answers from this machine's region settings.
using System.Globalization;
using UnityEngine;

/// <summary>
/// Answers the player's country.
/// </summary>
public static class GameServer
{
	/// <summary>
	/// The two-letter country code of the current culture's region (e.g. "DE" for de-DE), or null
	/// when this machine sets no region (the invariant culture).
	/// </summary>
	public static string RequestCountry()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		string country = null;
		if (culture.Name.Length > 0)
		{
			country = new RegionInfo(CultureInfo.CreateSpecificCulture(culture.Name).Name).TwoLetterISORegionName;
		}

		Debug.Log("[Game server] country request answered: " + (country ?? "no region set"));
		return country;
	}
}
