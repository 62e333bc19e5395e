using System;
using System.Text;
using UnityEngine;

namespace Assets.Common.Source {
	static class SFDebug {

		#region Fields

		static bool _turnOffEverything;
		static bool _logMessages = true;
		static bool _logWarnings = true;
		static bool _logErrors = true;

		#endregion


		public static void Configure( bool turnOffEverything = false, bool googlePlayGamesDebugLogEnabled = false, bool googlePlayGamesWarningLogEnabled = true, bool googlePlayNativeDebug = false,
			bool faceBookLogging = false, bool logMessages = true, bool logWarnings = true, bool logErrors = true ) {
			// The plugin's native debug switch is set separately from its managed logger's debug
			// and warning switches.
			GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = googlePlayNativeDebug;
			GooglePlayGames.OurUtils.Logger.DebugLogEnabled = googlePlayGamesDebugLogEnabled;
			GooglePlayGames.OurUtils.Logger.WarningLogEnabled = googlePlayGamesWarningLogEnabled;

			_turnOffEverything = turnOffEverything;
			_logMessages = logMessages;
			_logErrors = logErrors;
			_logWarnings = logWarnings;
		}


		public static void LogWarning( string message ) {
			if (!Debug.isDebugBuild)
				return;
		}

		public static void LogError( string message ) {
			if (!Debug.isDebugBuild)
				return;
		}

		public static void Log( string message ) {
			if (!Debug.isDebugBuild)
				return;
		}


		static void Log( string message, SFLogTypes logType, string className, string methodName ) {
			StringBuilder formattedMessage = new StringBuilder();

			// INFO and VERBOSE share green; the colour tag is closed after the method name so the
			// message itself stays uncoloured.
			switch (logType) {
				case SFLogTypes.ERROR:
					formattedMessage.Append("<color=red>");
					break;
				case SFLogTypes.INFO:
				case SFLogTypes.VERBOSE:
					formattedMessage.Append("<color=green>");
					break;
				case SFLogTypes.WARNING:
					formattedMessage.Append("<color=yellow>");
					break;
			}

			// Keeps only the text after the last backslash and drops ".cs", so
			// "Assets\Common\Source\SFDebug.cs" becomes "SFDebug"; with no backslash, LastIndexOf
			// gives -1 and the whole name is kept. A null className throws here.
			className = className.Substring(className.LastIndexOf("\\", StringComparison.Ordinal) + 1).Replace(".cs", string.Empty);
			formattedMessage.Append($" <b>[{DateTime.Now}] [{logType}]</b> {className} {methodName}()</color><b>  {message}</b>");
			formattedMessage.Append("\n");
			// Debug.Log takes an object, so the builder is printed through its ToString.
			Debug.Log(formattedMessage);
		}
	}
}
