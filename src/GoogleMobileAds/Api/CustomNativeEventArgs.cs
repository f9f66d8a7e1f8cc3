namespace GoogleMobileAds.Api
{
    using System;

    /// <summary>
    /// Event args that contain CustomNativeTemplateAds.
    /// </summary>
    public class CustomNativeEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the Custom Native Template Ad.
        /// CustomNativeTemplateAd is load with NativeTemplateFormat
        /// downloaded from server.
        /// </summary>
        public CustomNativeTemplateAd nativeAd { get; set; }

    }
}
