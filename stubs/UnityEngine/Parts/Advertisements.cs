// Stand-in for Unity Ads: no ad is fetched or shown; each call is logged and the banner's state kept.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        private static bool initialized;

        public static void Initialize(string gameId, bool testMode)
        {
            initialized = true;
            Debug.Log("Advertisement: initialized game " + gameId + (testMode ? " in test mode" : ""));
        }

        public static class Banner
        {
            public static bool isShown { get; private set; } // stand-in only

            public static void Show(string placementId)
            {
                if (!initialized)
                {
                    Debug.LogWarning("Advertisement: banner " + placementId + " not shown, ads are not initialized");
                    return;
                }
                isShown = true;
                Debug.Log("Advertisement: banner " + placementId + " shown");
            }

            /// <summary>
            /// destroy only changes the logged text here, while Unity Ads destroys the banner
            /// instance when it is true.
            /// </summary>
            public static void Hide(bool destroy = false)
            {
                isShown = false;
                Debug.Log("Advertisement: banner hidden" + (destroy ? " and destroyed" : ""));
            }
        }
    }
}
