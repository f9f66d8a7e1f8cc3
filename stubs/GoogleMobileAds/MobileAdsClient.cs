// Stands in for the ads SDK's platform client, which src/GoogleMobileAds/Api/MobileAds.cs finds by
// reflection: GoogleMobileAdsClientFactory and its non-public static MobileAdsInstance.
using UnityEngine;
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Common
{
    public interface IMobileAdsClient
    {
        void Initialize(string appId);
    }
}

namespace GoogleMobileAds
{
    public class GoogleMobileAdsClientFactory
    {
        internal static IMobileAdsClient MobileAdsInstance()
        {
            return new MobileAdsClient();
        }

        private class MobileAdsClient : IMobileAdsClient
        {
            public void Initialize(string appId)
            {
                Debug.Log("Ads: initialised for " + appId);
            }
        }
    }
}
