// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad network here.
// Supported, ready once initialised; showing a video writes a line, as the ad overlay would show.
using System;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool isSupported => true;
        public static bool isInitialized { get; internal set; }

        public static void Initialize(string gameId, bool testMode) => isInitialized = true;

        public static bool IsReady() => isInitialized;

        public static void Show() => Console.WriteLine("[ad] Unity Ads video");
    }
}
