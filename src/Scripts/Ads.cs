#if UNITY_ADS
using UnityEngine.Advertisements;
#endif
using UnityEngine;
using GoogleMobileAds.Api;


public class Ads : MonoBehaviour {

    private bool testMode = false; // Whether Unity Ads should be in test mode.
    private string gameId; // The game ID for Unity Ads.
    private string admobAdsId; // The AdMob ad unit ID include RewardAds and BannerADS and RectangleADS
    InterstitialAd interstial; // interstitial Ads component
    public static Ads Inst;

    private string androidGameId = "YOUR_UNITY_GAME_ID"; // It is unity game ID that shop to show Unity ADS
    private string iosGameId = "";   // It is unity game ID that shop to show Unity ADS
    private string androidAdmobId = "YOUR_ADMOB_INTERSTITIAL_ID"; // It is Admob ADS_ID of shop to show Admob ADS
    private string iosAdmobId = "";  // It is Admob ADS_ID of shop to show Admob ADS

    private void Awake()
    {
        if (Inst == null)
        {
            Inst = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else if (Inst != this)
            Destroy(gameObject);
    }

    // Use this for initialization
    void Start() {

        gameId = androidGameId;
        admobAdsId = androidAdmobId;
        InitUnityAds();
    }

    void InitUnityAds()
    {
#if UNITY_ADS 
        if ( string.IsNullOrEmpty(gameId))
        {
            Debug.LogError("Failed to initialize Unity Ads. Game ID is null or empty.");
            return;
        }

        // Check whether platform is supported first.
        if ( !Advertisement.isSupported )
        {
            Debug.LogWarning("Unable to initialize Unity Ads. Platform not supported.");
            return;
        }

        // Check whether Unity Ads has already been initialized.
        if ( Advertisement.isInitialized )
        {
            Debug.Log("Unity Ads is already initialized.");
            return;
        }
        Debug.Log(string.Format("Initialize Unity Ads using Game ID {0} with Test Mode {1}.",gameId,testMode ? "enabled" : "disabled"));
        Advertisement.Initialize(gameId,testMode);
#endif
    }

    // Use this for AdMob Ads setting
    public void RequestInterstitial()
    {
        interstial = new InterstitialAd(admobAdsId);
        AdRequest ad = new AdRequest.Builder().Build();
        interstial.LoadAd(ad);
    }
    public void ShowInterstitial()
    {
        if(interstial.IsLoaded())
            interstial.Show();
    }

    // Use this for Unity Ads setting
    public void ShowUnityAds()
    {
#if UNITY_ADS
        if ( !Advertisement.IsReady() )
        {
            Debug.Log("Ads not ready for default placement");
            InitUnityAds();            
            return;
        }
        Advertisement.Show();
#endif
    }
    public bool IsUnityAdsAvailable()
    {
#if UNITY_ADS
        return Advertisement.IsReady();
#else 
        return false;
#endif
    }
}
