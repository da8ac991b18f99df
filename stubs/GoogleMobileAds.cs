// Stand-in for the AdMob SDK (GoogleMobileAds.Api): no ad network here.
// A requested ad is loaded; showing it writes a line and uses it up; a shown rewarded video
// rewards the player, as a viewer who watched it to the end, unless a test has the viewer close it early.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded;

        public InterstitialAd(string adUnitId) => this.adUnitId = adUnitId;

        /// <summary>
        /// Loaded at once in this stub; the SDK loads over the network and reports later.
        /// </summary>
        public void LoadAd(AdRequest request) => loaded = true;

        public bool IsLoaded() => loaded;

        public virtual void Show()
        {
            loaded = false;
            Console.WriteLine("[ad] AdMob " + GetType().Name + " " + adUnitId);
        }
    }

    public class Reward : EventArgs { }

    public class AdErrorEventArgs : EventArgs { }

    public class RewardedAd : InterstitialAd
    {
        public event EventHandler<Reward> OnUserEarnedReward;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<AdErrorEventArgs> OnAdFailedToShow { add { } remove { } } // a loaded video always shows here

        public static bool watchedToEnd = true; // only a test sets it false

        public RewardedAd(string adUnitId) : base(adUnitId) { }

        public override void Show()
        {
            base.Show();
            if (watchedToEnd)
                OnUserEarnedReward?.Invoke(this, new Reward());
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
