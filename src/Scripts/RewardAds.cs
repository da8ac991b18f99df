using System;
using UnityEngine;
using GoogleMobileAds.Api;

public class RewardAds : MonoBehaviour {

    RewardedAd rewardedAd; // rewarded video Ads component
    public static RewardAds instance;

    private string androidRewardedId = "YOUR_ADMOB_REWARDED_ID"; // It is Admob ADS_ID of shop to show rewarded video

    /// <summary>
    /// The first copy survives scene loads; any later copy, as when its scene is loaded again,
    /// destroys itself so one ad and one set of handlers exist.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else if (instance != this)
            Destroy(gameObject);
    }

    // Use this for initialization
    void Start() {

        RequestRewarded();
    }

    // Use this for AdMob rewarded video setting
    void RequestRewarded()
    {
        // A rewarded ad is used once, so each close or failed show builds and loads a fresh one.
        rewardedAd = new RewardedAd(androidRewardedId);
        rewardedAd.OnUserEarnedReward += HandleUserEarnedReward;
        rewardedAd.OnAdClosed += HandleRewardedAdClosed;
        rewardedAd.OnAdFailedToShow += HandleRewardedAdClosed;
        AdRequest ad = new AdRequest.Builder().Build();
        rewardedAd.LoadAd(ad);
    }

    public void CallRewarded()
    {
        if (rewardedAd.IsLoaded())
            rewardedAd.Show();
        else
            Common.RewardFail();
    }

    // The player watched the video: give the reward
    void HandleUserEarnedReward(object sender, Reward args)
    {
        Common.RewardSuccess();
    }

    // The video is closed, watched or not, or failed to show: load the next one
    void HandleRewardedAdClosed(object sender, EventArgs args)
    {
        RequestRewarded();
    }
}
