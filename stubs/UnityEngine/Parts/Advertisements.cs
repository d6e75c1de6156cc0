// Stand-in for Unity Ads: no ad is fetched or shown; each call is logged and the banner's state kept.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
            Debug.Log("Advertisement: initialized game " + gameId + (testMode ? " in test mode" : ""));
        }

        public static class Banner
        {
            public static bool isLoaded { get; private set; }
            public static bool isShown { get; private set; } // stand-in only

            public static void Show(string placementId)
            {
                if (!isInitialized)
                {
                    Debug.LogWarning("Advertisement: banner " + placementId + " not shown, ads are not initialized");
                    return;
                }
                isLoaded = isShown = true;
                Debug.Log("Advertisement: banner " + placementId + " shown");
            }

            public static void Hide(bool destroy = false)
            {
                isShown = false;
                isLoaded &= !destroy;
                Debug.Log("Advertisement: banner hidden" + (destroy ? " and destroyed" : ""));
            }
        }
    }
}
