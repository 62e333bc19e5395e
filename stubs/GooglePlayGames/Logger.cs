// Stand-in for the Google Play Games plugin's logger switches; a plain stand-in, not the plugin.
namespace GooglePlayGames.OurUtils
{
	/// <summary>
	/// Whether the plugin stand-in prints its debug lines and its warnings.
	/// </summary>
	public static class Logger
	{
		public static bool DebugLogEnabled;
		public static bool WarningLogEnabled = true;
	}
}
