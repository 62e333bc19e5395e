/*
 * Static game state shared across scripts, such as lives, the run timer, coins, stamina and scene
 * references. It also holds upgrade id strings, stores the best time through KeyValueStorage and
 * creates the server parameters object on first use. Because the state is static, it outlives
 * instances and scene loads.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Soomla;

public class @global : MonoBehaviour
{
    public static int lives = 3;	
		public static int maxlives = 3;
    public static bool started;
    /// <summary>
    /// Survival time of the current run. The lose screen shows it and compares it with the best
    /// time, and spawners use it to shorten delays.
    /// </summary>
    public static float timer;
    public static int coins;
    /// <summary>
    /// Time.time of the last coin pickup, used to chain pickup sound pitch.
    /// </summary>
    public static float cointime;
    public static float stamina = 100;
    public static float player_power = 8;
    public static Animator playerhead;
    public static Transform fishparent;
    public static float fish_attack_time = -2;
    public static AudioSource music;
    public static Transform pref_shark;

	public static bool gamePaused;
	public static float gameTimeScale;

	private static SFServerParams _serverParams;

	public static string FriendUpgradeExtraFish = "friend_upgrade_extra_fish";

    public static string UpgradeExtraFish = "extra_fish";
    public static string UpgradeStamina = "stamina";
    public static string UpgradeCoinMagnet = "coin_magnet";
    public static string UpgradeRepeller = "repeller";
    public static string UpgradeTough = "tough";
    public static string UpgradeSwing = "swing";
    public static string UpgradeGreedy = "greedy";


	public static float GetBestTime()
	{
		string bestTimeStr = KeyValueStorage.GetValue("BestTime");
		// A missing or empty stored value gives a best time of 0.
		if (bestTimeStr != null && bestTimeStr.Length > 0)
		{
			return Convert.ToSingle(bestTimeStr);
		}

		return 0;
	}

	public static void SetBestTime(float time)
	{
		// Concatenating with an empty string converts the float to text for storage.
		KeyValueStorage.SetValue("BestTime", string.Empty + time);
	}

	// ---------------------------------------------------------

	public static SFServerParamsBait GetServerParams()
	{
		// Created once on its own GameObject, which survives scene loads. Later calls reuse it.
		if (_serverParams == null)
		{
			GameObject gameObject = new GameObject("ServerParams");
			_serverParams = gameObject.AddComponent<SFServerParamsBait>();
			DontDestroyOnLoad(gameObject);
		}

		// The cast always succeeds because this private field is assigned only here, with an
		// SFServerParamsBait.
		return _serverParams as SFServerParamsBait;
	}
}
