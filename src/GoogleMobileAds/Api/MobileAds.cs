/*
 * Gives a static entry point that initialises the ads SDK through a platform client. The client is
 * resolved once, when the class is first used, by reflection: the factory type is looked up by
 * name in Assembly-CSharp, and its non-public static MobileAdsInstance method is invoked.
 */
namespace GoogleMobileAds.Api
{
    using GoogleMobileAds.Common;
    using System;
    using System.Reflection;
    // The entry point for the Mobile Ads API. This class provides methods to initialize the Google
    // Mobile Ads SDK and adjust global settings.
    public class MobileAds
    {
        // This is an internal instance of IMobileAdsClient
        private static readonly IMobileAdsClient client = MobileAds.GetMobileAdsClient();

        private static IMobileAdsClient GetMobileAdsClient()
        {
            string typeString = "GoogleMobileAds.GoogleMobileAdsClientFactory,Assembly-CSharp";
            Type googleMobileAdsClientFactory = Type.GetType(typeString);
            MethodInfo mobileAdsClientMethodInfo = googleMobileAdsClientFactory.GetMethod("MobileAdsInstance", BindingFlags.NonPublic | BindingFlags.Static);
            // The first argument is null because the method is static, and the second is null
            // because it takes no arguments.
            return (IMobileAdsClient)mobileAdsClientMethodInfo.Invoke(null, null);
        }

        /// <summary>
        /// Initialize the Google Mobile Ads SDK.
        /// </summary>
        /// <param name="appId">The AdMob app ID.</param>
        public static void Initialize(string appId)
        {
            MobileAds.client.Initialize(appId);
        }
    }
}
