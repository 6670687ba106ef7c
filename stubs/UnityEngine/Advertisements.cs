// Stand-in for the Unity Ads service (UnityEngine.Advertisements); the ad service is not rebuilt. An ad is at hand:
// IsReady answers StandInReady (true), and Show reports StandInResult (Skipped, never Finished), so a user's watch
// pays nothing; only a test's own call sets these two members.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>For tests only: what IsReady answers.</summary>
        public static bool StandInReady = true;
        /// <summary>For tests only: the result Show reports.</summary>
        public static ShowResult StandInResult = ShowResult.Skipped;

        public static void Initialize(string gameId)
        {
        }

        public static bool IsReady(string placementId = null)
        {
            return StandInReady;
        }

        public static void Show(string placementId = null, ShowOptions options = null)
        {
            Debug.Log("Advertisement.Show " + placementId + ": " + StandInResult);
            if (options != null && options.resultCallback != null)
                options.resultCallback(StandInResult);
        }
    }
}
