// Stand-in for the AdMob SDK (GoogleMobileAds.Api): no ad network here.
// A requested ad is loaded; showing it writes a line and uses it up; a shown rewarded video
// rewards the player, as a viewer who watched it to the end.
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

        public void LoadAd(AdRequest request) => loaded = true;

        public bool IsLoaded() => loaded;

        public virtual void Show()
        {
            loaded = false;
            Console.WriteLine("[ad] AdMob " + GetType().Name + " " + adUnitId);
        }
    }

    public class Reward : EventArgs { }

    public class RewardedAd : InterstitialAd
    {
        public event EventHandler<Reward> OnUserEarnedReward;

        public RewardedAd(string adUnitId) : base(adUnitId) { }

        public override void Show()
        {
            base.Show();
            OnUserEarnedReward?.Invoke(this, new Reward());
        }
    }
}
