// Stand-in for Unity's social API: the static class UnityEngine.Social and the namespace
// UnityEngine.SocialPlatforms (ILocalUser). It is the one sign-in service here (what Play Games
// sign-in becomes once activated): the local player signs in, answering on the engine's frame
// (UnityEngine.Engine.Tick) as a sign-in answers later. Scores and achievement progress reported by
// the signed-in player are recorded (the best of each) and written as
// log lines; the leaderboard and achievement screens show nothing.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
        string id { get; }
        string userName { get; }
        Texture2D image { get; }
    }

    /// <summary>What the stand-in's sign-in service has recorded in this run.</summary>
    public static class StandInSocial
    {
        internal static readonly Dictionary<string, long> scores = new Dictionary<string, long>();
        internal static readonly Dictionary<string, double> progress = new Dictionary<string, double>();


        internal static void NextFrame(Action action)
        {
            Action handler = null;
            handler = () => { Engine.Tick -= handler; action(); };
            Engine.Tick += handler;
        }
    }

    class LocalUser : ILocalUser
    {
        bool signedIn;
        Texture2D picture;

        public bool authenticated { get { return signedIn; } }
        public string id { get { return signedIn ? "local" : ""; } }
        public string userName { get { return signedIn ? "Local Player" : ""; } }
        public Texture2D image { get { return picture; } }

        public void Authenticate(Action<bool> callback)
        {
            StandInSocial.NextFrame(() =>
            {
                if (!signedIn)
                {
                    signedIn = true;
                    picture = new Texture2D(1, 1);
                    Debug.Log("Social: signed in as " + userName);
                }
                callback?.Invoke(true);
            });
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static readonly LocalUser user = new LocalUser();

        public static ILocalUser localUser { get { return user; } }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = user.authenticated;
            if (ok)
            {
                long best;
                if (!StandInSocial.scores.TryGetValue(board, out best) || score > best)
                    StandInSocial.scores[board] = score;
                Debug.Log("Social.ReportScore " + board + " " + score);
            }
            if (callback != null) StandInSocial.NextFrame(() => callback(ok));
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = user.authenticated;
            if (ok)
            {
                double best;
                if (!StandInSocial.progress.TryGetValue(achievementID, out best) || progress > best)
                    StandInSocial.progress[achievementID] = progress;
                Debug.Log("Social.ReportProgress " + achievementID + " " + progress);
            }
            if (callback != null) StandInSocial.NextFrame(() => callback(ok));
        }

        public static void ShowAchievementsUI()
        {
            Debug.Log("Social.ShowAchievementsUI (nothing is shown)");
        }

        public static void ShowLeaderboardUI()
        {
            Debug.Log("Social.ShowLeaderboardUI (nothing is shown)");
        }
    }
}
