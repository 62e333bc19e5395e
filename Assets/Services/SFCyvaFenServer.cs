using UnityEngine;

/// <summary>
/// The game server's registration: the player's country, asked once and kept (PlayerPrefs).
/// </summary>
public class SFCyvaFenServer
{
	private const string CountryKey = "ServerCountry";

	private static SFCyvaFenServer _instance;

	public static SFCyvaFenServer GetInstance()
	{
		if (_instance == null)
		{
			_instance = new SFCyvaFenServer();
		}

		return _instance;
	}

	/// <summary>
	/// Complete once the server has told the player's country.
	/// </summary>
	public bool IsRegistrationCompleted()
	{
		return PlayerPrefs.HasKey(CountryKey);
	}

	/// <summary>
	/// Asks the server for the player's country and keeps the answer; no answer leaves the
	/// registration incomplete, so it is asked again next time.
	/// </summary>
	public void SendCountryRequest()
	{
		string country = GameServer.RequestCountry();
		if (string.IsNullOrEmpty(country))
		{
			SFDebug.LogWarning("The server did not tell the country");
			return;
		}

		PlayerPrefs.SetString(CountryKey, country);
		SFDebug.Log("Country: " + country);
	}
}
