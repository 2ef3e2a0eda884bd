using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Persistent singleton over the ads service: rewarded videos that pay coins when watched to the
/// end, interstitials between scenes and the banner shown while a goal is celebrated.
/// </summary>
public class AdsManager : MonoBehaviour
{
    public static AdsManager instance = null;

    public string GameId = "0000000";
    public bool TestMode = true;
    public string RewardedPlacement = "rewardedVideo";
    public string InterstitialPlacement = "video";
    public string BannerPlacement = "banner";

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            Advertisement.Initialize(GameId, TestMode);
            // Loaded up front so that a banner is ready by the first goal.
            Advertisement.Banner.Load(BannerPlacement);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    public bool IsRewardedAdReady()
    {
        return Advertisement.IsReady(RewardedPlacement);
    }

    /// <summary>
    /// Pays only when the ad was watched to the end; a skipped or failed ad pays nothing.
    /// </summary>
    public void DisplayRewardedAd()
    {
        if (!IsRewardedAdReady())
        {
            return;
        }

        Advertisement.Show(RewardedPlacement, new ShowOptions
        {
            resultCallback = result =>
            {
                if (result == ShowResult.Finished)
                {
                    GM.instance.RegisterRewardedAdWatching();
                }
            }
        });
    }

    public void DisplayInterstitial()
    {
        if (Advertisement.IsReady(InterstitialPlacement))
        {
            Advertisement.Show(InterstitialPlacement, new ShowOptions());
        }
    }

    public void ShowBanner()
    {
        if (!Advertisement.Banner.isLoaded)
        {
            Advertisement.Banner.Load(BannerPlacement);
        }

        Advertisement.Banner.Show(BannerPlacement);
    }

    public void HideBanner()
    {
        Advertisement.Banner.Hide();
    }

    public bool IsBannerLoaded()
    {
        return Advertisement.Banner.isLoaded;
    }
}
