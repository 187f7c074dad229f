// Stand-in for the Google Play Games plugin (a sign-in service): sign-in always succeeds and
// nothing leaves the machine. Reported achievements and best scores are kept in memory, and the
// achievements and leaderboard views show them through Debug.Log.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        private static PlayGamesPlatform instance;

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }

        /// <summary>Achievement ids with their progress, as reported.</summary>
        public readonly Dictionary<string, double> achievements = new Dictionary<string, double>();

        /// <summary>Leaderboard ids with their best (lowest, the boards hold times) score.</summary>
        public readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return this; } }

        public void Authenticate(Action<bool> callback) { callback(true); }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            achievements[achievementID] = Math.Max(progress, achievements.ContainsKey(achievementID) ? achievements[achievementID] : 0.0);
            callback(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bestScores[board] = bestScores.ContainsKey(board) ? Math.Min(score, bestScores[board]) : score;
            callback(true);
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("Achievements: " + string.Join(", ", achievements.Select(a => a.Key + " " + a.Value + "%")));
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("Leaderboards: " + string.Join(", ", bestScores.Select(s => s.Key + " " + s.Value)));
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            Debug.Log("Leaderboard " + leaderboardId + ": " + (bestScores.ContainsKey(leaderboardId) ? bestScores[leaderboardId].ToString() : "no score"));
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public interface OnStateLoadedListener
    {
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Invitation
    {
    }

    public class TurnBasedMatch
    {
    }
}
