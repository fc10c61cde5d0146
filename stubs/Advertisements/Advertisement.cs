// Stand-in for Unity Ads (UnityEngine.Advertisements). No ad network is reachable here, so no advert
// is ever ready, unless a test's own call to AdvertStandIn.MakeReady says one is and what its viewer
// does with it.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool IsReady(string placementId) { return AdvertStandIn.s_Placement == placementId; }

        /// <summary>Plays the ready advert once and hands its result to resultCallback.</summary>
        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult result = IsReady(placementId) ? AdvertStandIn.s_Result : ShowResult.Failed;
            AdvertStandIn.s_Placement = null;
            showOptions?.resultCallback?.Invoke(result);
        }
    }

    /// <summary>For tests only: not part of Unity Ads.</summary>
    public static class AdvertStandIn
    {
        internal static string s_Placement;
        internal static ShowResult s_Result;

        public static void MakeReady(string placementId, ShowResult viewerResult)
        {
            s_Placement = placementId;
            s_Result = viewerResult;
        }
    }
}
