/*
 * Gates and formats console logging for debug builds. Configure sets the Google Play Games logger
 * flags and the static switches. Each public log method returns at once outside a debug build,
 * then checks _turnOffEverything and its own severity switch. It then hands off to the private
 * Log, which colors the line by severity, trims the caller's path to a class name, stamps the
 * local time and writes one Debug.Log entry. Configure is optional, since the field defaults
 * already let all three severities through.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;

namespace Assets.Common.Source {
	static class SFDebug {

		#region Fields

		/// <summary>
		/// Overrides all three severity switches. It defaults to false, so nothing is muted before
		/// Configure runs.
		/// </summary>
		static bool _turnOffEverything;
		static bool _logMessages = true;
		static bool _logWarnings = true;
		static bool _logErrors = true;

		#endregion


		/// <summary>
		/// Called with no arguments, this enables all three severities and turns off the Google
		/// Play Games native and debug logs while keeping its warning log on.
		/// </summary>
		public static void Configure( bool turnOffEverything = false, bool googlePlayGamesDebugLogEnabled = false, bool googlePlayGamesWarningLogEnabled = true, bool googlePlayNativeDebug = false,
			bool faceBookLogging = false, bool logMessages = true, bool logWarnings = true, bool logErrors = true ) {
			GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = googlePlayNativeDebug;
			GooglePlayGames.OurUtils.Logger.DebugLogEnabled = googlePlayGamesDebugLogEnabled;
			GooglePlayGames.OurUtils.Logger.WarningLogEnabled = googlePlayGamesWarningLogEnabled;

			_turnOffEverything = turnOffEverything;
			_logMessages = logMessages;
			_logErrors = logErrors;
			_logWarnings = logWarnings;
		}


		// The caller's file and member are filled in by the compiler, so call sites pass only the message.
		public static void LogWarning( string message, [CallerFilePath] string file = "", [CallerMemberName] string member = "" ) {
			// The build check runs before the switches, so a release build logs nothing whatever
			// Configure set.
			if (!Debug.isDebugBuild)
				return;
			if (!_turnOffEverything && _logWarnings)
				Log(message, SFLogTypes.WARNING, file, member);
		}

		public static void LogError( string message, [CallerFilePath] string file = "", [CallerMemberName] string member = "" ) {
			if (!Debug.isDebugBuild)
				return;
			if (!_turnOffEverything && _logErrors)
				Log(message, SFLogTypes.ERROR, file, member);
		}

		public static void Log( string message, [CallerFilePath] string file = "", [CallerMemberName] string member = "" ) {
			if (!Debug.isDebugBuild)
				return;
			if (!_turnOffEverything && _logMessages)
				Log(message, SFLogTypes.INFO, file, member);
		}


		static void Log( string message, SFLogTypes logType, string className, string methodName ) {
			StringBuilder formattedMessage = new StringBuilder();

			// VERBOSE shares the green of INFO, but none of the public methods passes VERBOSE.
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

			// Keeps only the text after the last backslash or slash and drops ".cs", so
			// "Assets\Common\Source\SFDebug.cs" or "Assets/Common/Source/SFDebug.cs" becomes "SFDebug";
			// with no separator, LastIndexOfAny gives -1 and the whole name is kept. A null className
			// throws here.
			className = className.Substring(className.LastIndexOfAny(new[] { '\\', '/' }) + 1).Replace(".cs", string.Empty);
			// The color tag closes before the message, so the time, level, class and method are
			// colored while the message stays plain bold, as in "[time] [WARNING] SFDebug
			// Configure()".
			formattedMessage.Append($" <b>[{DateTime.Now}] [{logType}]</b> {className} {methodName}()</color><b>  {message}</b>");
			formattedMessage.Append("\n");
			// Every level, errors included, goes through Debug.Log, so Unity's console lists them
			// all as plain entries and only the color tag shows severity.
			Debug.Log(formattedMessage);
		}
	}
}
