// Stand-in for Unity's Social API (game-service sign-in): a local user that signs in; score and achievement reports are printed, achievements kept.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine
{
	public static class Social
	{
		class LocalUser : ILocalUser
		{
			public bool authenticated { get; set; }

			public void Authenticate(Action<bool> callback)
			{
				authenticated = true;
				Engine.Log("Social: signed in");
				callback(true);
			}
		}

		static LocalUser user = new LocalUser();
		// Host-readable: the achievement reports made while signed in (achievement id, progress).
		public static readonly List<KeyValuePair<string, double>> ReportedProgress = new List<KeyValuePair<string, double>>();

		static Social()
		{
			Engine.Resetting += () => { user = new LocalUser(); ReportedProgress.Clear(); };
		}

		public static ILocalUser localUser { get { return user; } }

		// Answered true when signed in; false otherwise.
		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Engine.Log("Social: score " + score + " to " + board + (user.authenticated ? "" : " refused: not signed in"));
			if (callback != null) callback(user.authenticated);
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (user.authenticated) ReportedProgress.Add(new KeyValuePair<string, double>(achievementID, progress));
			Engine.Log("Social: achievement " + achievementID + " at " + progress + (user.authenticated ? "" : " refused: not signed in"));
			if (callback != null) callback(user.authenticated);
		}

		public static void ShowLeaderboardUI()
		{
			Engine.Log("Social: show leaderboard");
		}
	}
}
