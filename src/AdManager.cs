/*
 * Wraps two ad networks behind one persistent singleton component. AdManager.Start keeps the first
 * instance and initializes both network wrappers. Banner, interstitial and rewarded requests in
 * AdManager go through the AdMob wrapper. Both wrappers report a finished reward to the static
 * AdManager.o.OnRewarded, which updates Player and Menu state and queues the next rewarded load.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

[System.Serializable]
public class AdmobAd
{

  public string interstitialID;
  public string bannerID;
  public string rewardedID;
}

[System.Serializable]
public class AdMob
{
  [SerializeField] AdmobAd IOS;
  [SerializeField] AdmobAd Android;

  public void Initialize(bool testingMode)
  {
    // Subscribes before any load call, so events from the first rewarded load reach
    // RewardedCallBack.
    admob.Admob.Instance().rewardedVideoEventHandler += RewardedCallBack;
    admob.Admob.Instance().initAdmob(Android.bannerID, Android.interstitialID);
    admob.Admob.Instance().loadRewardedVideo(Android.rewardedID);
    admob.Admob.Instance().loadInterstitial();
    admob.Admob.Instance().setTesting(testingMode);
  }

  public void ShowBanner()
  {
    // The banner is registered under the name "defaultBanner", which DestroyBanner passes to
    // removeBanner; the two strings must match.
    admob.Admob.Instance().showBannerRelative(admob.AdSize.Banner, admob.AdPosition.BOTTOM_CENTER, 5, "defaultBanner");
    Debug.Log("Banner Ad Displayed");
  }

  public void DestroyBanner()
  {
    admob.Admob.Instance().removeBanner("defaultBanner");
    Debug.Log("Banner Ad Destroyed");
  }

  public bool IsVideoReady()
  {
    return admob.Admob.Instance().isInterstitialReady();
  }

  public void ShowVideo()
  {
      admob.Admob.Instance().showInterstitial();
  }

	/// <summary>
	/// This class is not a MonoBehaviour, so a component must run this with StartCoroutine; it
	/// waits one second, then requests the next interstitial.
	/// </summary>
	public IEnumerator LoadVideo()
	{
		yield return new WaitForSeconds(1);
		admob.Admob.Instance().loadInterstitial();
	}

  public bool IsRewardedReady()
  {
    return admob.Admob.Instance().isRewardedVideoReady();
  }

  public void ShowRewarded()
  {
      admob.Admob.Instance().showRewardedVideo();
  }

  public IEnumerator LoadRewarded()
  {
    yield return new WaitForSeconds(1);
    admob.Admob.Instance().loadRewardedVideo(Android.rewardedID);
  }

  void RewardedCallBack(string eventName, string msg)
  {
    // Events are matched by exact name; only "onRewarded" grants a reward, and it needs
    // AdManager.o to have been set in Start.
    if(eventName == "onRewarded") {
      Debug.Log("Admob onRewarded...");
      AdManager.o.OnRewarded();
    }
    if(eventName == "onAdFailedToLoad")
      Debug.Log("Admob onAdFailedToLoad...");
    if(eventName == "onAdLoaded")
      Debug.Log("Admob onAdLoaded...");
  }
}

[System.Serializable]
public class UnityAd
{
	[SerializeField] private string AppleID;
	[SerializeField] private string AndroidID;
	public void Initialize(bool testingMode)
	{
		if(Advertisement.isSupported) {
			Advertisement.Initialize(AndroidID, testingMode);
		}
  }

	public bool IsVideoReady()
	{
		return Advertisement.IsReady();
	}

	public void ShowVideo()
	{
			Advertisement.Show();
	}

  public bool IsRewardedReady(string placementId = "rewardedVideo")
  {
    return Advertisement.IsReady(placementId);
  }

  public void ShowRewarded(string placementId = "rewardedVideo")
  {
		var options = new ShowOptions { resultCallback = RewardedCallBack };
			Advertisement.Show(placementId, options);
  }

  /// <summary>
  /// Only Finished grants a reward; Skipped and Failed only log.
  /// </summary>
  void RewardedCallBack (ShowResult result) {
		switch (result) {
			case ShowResult.Finished:
					Debug.Log("UnityAd Rewarded");
					AdManager.o.OnRewarded();
					break;
			case ShowResult.Skipped:
					Debug.Log("UnityAd Skipped");
					break;
			case ShowResult.Failed:
					Debug.Log("UnityAd failed");
					break;
		}
  }
}

public class AdManager : MonoBehaviour
{
	public AdMob admob;
	public UnityAd unity;
  [SerializeField] bool testingMode;
  public bool removeAds;
  public static AdManager o;

    void Start()
    {
			// A second instance destroys only this component, not its GameObject; the first
			// survives scene loads.
			if(o == null) {
				o = this;
				DontDestroyOnLoad(this);
				admob.Initialize(testingMode);
				unity.Initialize(testingMode);
			}
			else {
				Destroy(this);
			}
		}

	public void ShowBanner()
	{
		admob.ShowBanner();
	}

  public void Remove_banner()
  {
    admob.DestroyBanner();
  }

  public void ShowVideo()
  {
		if(admob.IsVideoReady())
		{
			admob.ShowVideo();
			print("Admob Ad Displayed");
		}
		else
		{
			print("No Video Ad Availale");
		}
    // Runs whether or not an ad was shown, so a new interstitial is always requested.
    StartCoroutine(admob.LoadVideo());
  }

  public void ShowRewarded()
  {
    // With removeAds set, nothing is shown and no reward is given.
    if(removeAds) return;

    if(admob.IsRewardedReady())
    {
      admob.ShowRewarded();
      print("Admob RewardedAd Displayed");
    }
    else if(admob.IsVideoReady())
    {
      // With no rewarded video ready, the reward is granted as soon as the interstitial is shown;
      // if neither is ready, ShowVideo logs and only reloads the interstitial.
      admob.ShowVideo();
      OnRewarded();
      print("Admob Ad Displayed");
    }
    else
      ShowVideo();
  }

  public void OnRewarded()
  {
    // Needs Player.o and Menu.o to be set; the last step queues the next rewarded video.
    PlayerPrefs.SetInt("watch", 0);
    Player.o.reward_video = true;
    Menu.o.purchaseMsg.SetActive(false);
    Menu.o.UI_PlayVideo(Menu.o.video_id);
    StartCoroutine(admob.LoadRewarded());
  }
}
