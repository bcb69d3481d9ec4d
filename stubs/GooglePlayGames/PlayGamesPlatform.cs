// Stand-in for the Play Games sign-in and games service, kept in memory for one run. Sign-in
// succeeds as one local player whose id is the setting JUMPROPE_PLAYER; every answer comes on a
// later frame, never inside the call. Written for this project; not the plug-in's code.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
		}
	}

	public class Achievement
	{
		public string Id;
		public bool IsUnlocked;
		public bool IsIncremental;
		public int CurrentSteps;
	}
}

namespace GooglePlayGames
{
	public class PlayGamesLocalUser : ILocalUser
	{
		public class PlayerStats { }

		internal string id;
		public bool authenticated { get { return id != null; } }

		public void Authenticate(Action<bool> callback)
		{
			Engine.Later(() => {
				string player = Environment.GetEnvironmentVariable("JUMPROPE_PLAYER");
				id = string.IsNullOrEmpty(player) ? "local-player" : player;
				Console.WriteLine("[play games] signed in as " + id);
				callback?.Invoke(true);
			});
		}
	}

	public class PlayGamesPlatform : ISocialPlatform
	{
		public static PlayGamesPlatform Instance { get; private set; }

		readonly PlayGamesLocalUser user = new PlayGamesLocalUser();
		readonly Dictionary<string, Dictionary<string, long>> boards = new Dictionary<string, Dictionary<string, long>>();
		readonly Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			if (Instance == null) Instance = new PlayGamesPlatform();
		}

		public static PlayGamesPlatform Activate()
		{
			InitializeInstance(null);
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser { get { return user; } }
		public bool IsAuthenticated() { return user.authenticated; }
		public string GetUserId() { return user.id ?? "0"; }

		/// <summary>Answers false while nobody is signed in, else runs the change and answers true.</summary>
		void Answer(Action change, Action<bool> callback)
		{
			bool signedIn = IsAuthenticated();
			if (signedIn) change();
			if (callback != null) Engine.Later(() => callback(signedIn));
		}

		Achievement Get(string id)
		{
			if (!achievements.ContainsKey(id)) achievements[id] = new Achievement { Id = id };
			return achievements[id];
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			Answer(() => {
				if (!boards.ContainsKey(board)) boards[board] = new Dictionary<string, long>();
				boards[board].TryGetValue(user.id, out long best);
				boards[board][user.id] = Math.Max(best, score);
				Console.WriteLine("[play games] score " + score + " reported to " + board);
			}, callback);
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Answer(() => {
				if (progress >= 100) Get(achievementID).IsUnlocked = true;
				Console.WriteLine("[play games] achievement " + achievementID + " at " + progress + "%");
			}, callback);
		}

		/// <summary>
		/// Incrementing never unlocks the achievement in this stub, since it keeps no step total;
		/// the real service unlocks an incremental achievement once its steps reach the total.
		/// </summary>
		public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
		{
			Answer(() => {
				Achievement a = Get(achievementID);
				a.IsIncremental = true;
				a.CurrentSteps += steps;
				Console.WriteLine("[play games] achievement " + achievementID + " incremented by " + steps + " to " + a.CurrentSteps);
			}, callback);
		}

		/// <summary>The service's record of an achievement it knows, else null.</summary>
		public Achievement GetAchievement(string achievementID)
		{
			return achievements.TryGetValue(achievementID, out Achievement a) ? a : null;
		}

		public void ShowLeaderboardUI(string board, LeaderboardTimeSpan span, Action<bool> callback)
		{
			Console.WriteLine("[play games] leaderboard " + board + " (" + span + ")");
			if (boards.TryGetValue(board, out var scores)) {
				foreach (var entry in scores.OrderByDescending(e => e.Value)) Console.WriteLine("[play games]   " + entry.Key + ": " + entry.Value);
			}
		}

		public void ShowAchievementsUI()
		{
			Console.WriteLine("[play games] achievements");
			foreach (var a in achievements.Values) {
				Console.WriteLine("[play games]   " + a.Id + ": " + (a.IsUnlocked ? "unlocked" : a.IsIncremental ? a.CurrentSteps + " steps" : "locked"));
			}
		}
	}
}
