// Stand-in for the Google Play Games plugin (sign-in and leaderboards); a plain stand-in, not the
// service: the local player signs in, reported scores are kept in a file under EngineHost.DataPath.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace GooglePlayGames
{
	/// <summary>
	/// Sign-in and leaderboards. A board keeps each player's best score; higher scores rank first.
	/// </summary>
	public static class PlayGamesPlatform
	{
		/// <summary>
		/// The native side's debug switch; kept as set.
		/// </summary>
		public static bool DebugLogEnabled;

		/// <summary>
		/// Set by a test to make sign-in fail; false (sign-in succeeds) otherwise.
		/// </summary>
		public static bool SignInFails;

		public const string LocalPlayer = "local player";

		private static bool _signedIn;

		private static string _defaultBoard;

		private static string FilePath
		{
			get { return Path.Combine(EngineHost.DataPath, "Leaderboards.txt"); }
		}

		public static bool SignIn()
		{
			_signedIn = !SignInFails;
			if (!_signedIn)
			{
				Warn("sign-in failed");
			}
			else if (OurUtils.Logger.DebugLogEnabled)
			{
				Debug.Log("[Play Games] signed in as " + LocalPlayer);
			}

			return _signedIn;
		}

		/// <summary>
		/// Keeps the score when it beats the player's best on that board; false when not signed in.
		/// </summary>
		public static bool ReportScore(long score, string board)
		{
			if (!_signedIn)
			{
				Warn("score not reported: not signed in");
				return false;
			}

			List<Row> rows = Load();
			Row mine = rows.FirstOrDefault(r => r.Board == board && r.Player == LocalPlayer);
			if (mine == null)
			{
				rows.Add(new Row { Board = board, Player = LocalPlayer, Score = score });
			}
			else if (score > mine.Score)
			{
				mine.Score = score;
			}

			File.WriteAllLines(FilePath, rows.Select(r => r.Board + "\t" + r.Player + "\t" + r.Score));
			return true;
		}

		/// <summary>
		/// The local player's rank on the board (1 = best), or -1 when not on it; count is the
		/// number of players on the board.
		/// </summary>
		public static int GetRank(string board, out int count)
		{
			List<Row> ranked = Ranked(board);
			count = ranked.Count;
			int index = ranked.FindIndex(r => r.Player == LocalPlayer);
			return index < 0 ? -1 : index + 1;
		}

		public static void SetDefaultLeaderboardForUI(string board)
		{
			_defaultBoard = board;
		}

		/// <summary>
		/// Prints the default board's ranking.
		/// </summary>
		public static void ShowLeaderboardUI()
		{
			if (!_signedIn)
			{
				Warn("leaderboard not shown: not signed in");
				return;
			}

			List<Row> ranked = Ranked(_defaultBoard);
			Debug.Log("[Play Games] leaderboard " + _defaultBoard + ": " + (ranked.Count == 0 ? "no scores" : string.Join(", ", ranked.Select((r, i) => (i + 1) + ". " + r.Player + " " + r.Score))));
		}

		private static void Warn(string message)
		{
			if (OurUtils.Logger.WarningLogEnabled)
			{
				Debug.Log("[Play Games] " + message);
			}
		}

		private static List<Row> Ranked(string board)
		{
			return Load().Where(r => r.Board == board).OrderByDescending(r => r.Score).ToList();
		}

		private static List<Row> Load()
		{
			if (!File.Exists(FilePath))
			{
				return new List<Row>();
			}

			return File.ReadAllLines(FilePath).Select(l => l.Split('\t')).Where(p => p.Length == 3)
				.Select(p => new Row { Board = p[0], Player = p[1], Score = long.Parse(p[2]) }).ToList();
		}

		private class Row
		{
			public string Board;
			public string Player;
			public long Score;
		}
	}
}
