using System.Collections.Generic;
using UnityEngine;

// It contains a couple of method which is applied to base variable of game data
public class Common : MonoBehaviour
{
    public static int LETTER_ODER = 22; // This is the order of letter in grids
    public static int SHAPE_ORDER = 20; // This is the order of shapes in grids
    public static float STD_SC = 0.8f;  // This is scale value of button

    public static Color32[] colors = {  new Color32(249, 212, 35,240), new Color32(255, 132, 124, 240), new Color32(232, 74, 95, 240), new Color32(167, 34, 110, 240),
                                        new Color32(108,91,123,240),new Color32(53,92,125,240),
                                        new Color32(89,79,79,255),new Color32(84,121,128,255),new Color32(69,173,168,255),new Color32(157,224,173,255),
                                        new Color32(229,252,194,255),new Color32(252,157,154,255),new Color32(249,205,173,255),
                                        new Color32(200,200,169,255),new Color32(225,245,196,255),new Color32(237,229,116,255),
                                        new Color32(252,145,58,255), new Color32(47,149,153,255)};

    public static Color32 colorBlur = new Color32(53, 53, 53, 255);

    public static float C_SLIDE = 1.7f;

    public static string NUM_SUCCESS = "NUM_SUCCESS"; // It is a key of saerched words
    public static string FIRST_PLAY = "FIRST_PLAY"; // It is a key of first play game
    public static string NUM_HINTS = "NUM_HINTS"; // It is a key of number of hints
    public static string linkStr = "https://play.google.com/store/apps/details?id=com.elberio.fruitsearch";

    // It returns a order of variable the word have been searched
    public static int GetInt(string keyStr)
    {
        int num = 0;
        if (PlayerPrefs.HasKey(keyStr))
        {
            num = PlayerPrefs.GetInt(keyStr);
        }
        return num;
    }
    // It save order of variable the word have been searched
    public static void SetInt(string keyStr, int val)
    {
        PlayerPrefs.SetInt(keyStr, val);
        // Written to disk at once, so progress survives the app being closed.
        PlayerPrefs.Save();
    }

    public static void ClickSound()
    {
        AudioPlay.instance.PlayClick();
    }
    public static void RightSound()
    {
        AudioPlay.instance.PlayFound();
    }
    public static void FalseSound()
    {
        AudioPlay.instance.PlayTouch();
    }

    public static void Rate()
    {
        Application.OpenURL(linkStr);
    }

    //Ads
    public static void CreateAds()
    {
        Ads.Inst.RequestInterstitial();
    }
    public static void ShowAds()
    {

        // Range over ints excludes 10, so 0 to 7 (8 in 10 calls) go to the AdMob interstitial; the
        // rest try Unity Ads and fall back to AdMob when it has none ready.
        int isShowAdmob = Random.Range(0, 10);
        if (isShowAdmob < 8)
        {
            Ads.Inst.ShowInterstitial();
        }
        else
        {
            if (Ads.Inst.IsUnityAdsAvailable())
            {
                Ads.Inst.ShowUnityAds();
            }
            else
            {
                Ads.Inst.ShowInterstitial();
            }
        }
    }

    /// <summary>
    /// The reward, if any, arrives later through RewardAds' handlers, not from this call.
    /// </summary>
    public static void CallReward()
    {
        //Call Reward ads
        RewardAds.instance.CallRewarded();
    }

    public static void RewardSuccess()
    {
        // Add 1min to current time.
        GameController.Inst.ExtraTime(60);
    }
    public static void RewardFail()
    {

    }
}
