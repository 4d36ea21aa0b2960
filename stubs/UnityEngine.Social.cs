// Stand-in for the Unity engine's social platform (UnityEngine.Social, UnityEngine.SocialPlatforms):
// a local platform. Signing in succeeds; it lists the achievements that the host gives it and keeps
// reported progress and scores. Not the real engine or a game service.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement
    {
        string id { get; }
        double percentCompleted { get; set; }
        bool completed { get; }
        void ReportProgress(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }
            public void Authenticate(Action<bool> callback) { authenticated = true; callback(true); }
        }

        sealed class Achievement : IAchievement
        {
            public string id { get; set; }
            public double percentCompleted { get; set; }
            public bool completed { get { return percentCompleted >= 100.0; } }
            public void ReportProgress(Action<bool> callback) { Social.ReportProgress(id, percentCompleted, callback); }
        }

        static LocalUser user = new LocalUser();
        static readonly Dictionary<string, double> progress = new Dictionary<string, double>();
        static readonly Dictionary<string, long> best = new Dictionary<string, long>();

        public static ILocalUser localUser { get { return user; } }

        /// <summary>The platform's setup, as the host gives it: the achievements it lists, all at 0 %, nobody signed in.</summary>
        public static void Setup(params string[] achievementIds)
        {
            user = new LocalUser();
            progress.Clear();
            best.Clear();
            foreach (var id in achievementIds) progress[id] = 0.0;
        }

        /// <summary>The list answers a frame later, as a platform's request does.</summary>
        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            var list = progress.Select(p => (IAchievement)new Achievement { id = p.Key, percentCompleted = p.Value }).ToArray();
            Engine.Later(() => callback(list));
        }

        public static void ReportProgress(string achievementID, double progressValue, Action<bool> callback)
        {
            bool ok = user.authenticated && progress.ContainsKey(achievementID);
            if (ok) progress[achievementID] = Math.Max(progress[achievementID], progressValue);
            if (callback != null) callback(ok);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = user.authenticated;
            if (ok) best[board] = Math.Max(score, best.TryGetValue(board, out var b) ? b : 0);
            if (callback != null) callback(ok);
        }

        public static double Progress(string achievementID) { return progress.TryGetValue(achievementID, out var p) ? p : 0.0; }

        public static void ShowLeaderboardUI()
        {
            Debug.Log("Leaderboard:" + string.Concat(best.Select(b => " " + b.Key + " local user " + b.Value)));
        }
    }
}
