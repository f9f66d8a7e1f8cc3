// Stands in for the ads SDK's rewarded video and interstitial: a rewarded video loads at once
// and, shown, pays its reward and closes; each interstitial shown is counted in Interstitial.ShownCount.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class RewardedVideo
    {
        public event EventHandler<Reward> OnRewarded;
        public event EventHandler<EventArgs> OnClosed;

        public bool IsLoaded { get; private set; }

        public void Load()
        {
            IsLoaded = true;
        }

        public void Show()
        {
            if (!IsLoaded)
            {
                return;
            }
            IsLoaded = false;
            Debug.Log("Ads: rewarded video shown");
            OnRewarded?.Invoke(this, new Reward { Type = "coins", Amount = 1 });
            OnClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public static class Interstitial
    {
        public static int ShownCount;

        public static void Show()
        {
            ShownCount++;
            Debug.Log("Ads: interstitial shown");
        }
    }
}
