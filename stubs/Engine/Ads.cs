// Stand-ins for the two ad services: the AdMob plug-in (namespace admob) and Unity Ads (UnityEngine.Advertisements).
// Loading makes an ad ready; showing it writes a line out, and it isn't ready again until it is loaded again.
using System;

namespace admob
{
	public enum AdSize { Banner }
	public enum AdPosition { BOTTOM_CENTER }
	public delegate void AdmobEventHandler(string eventName, string msg);

	public class Admob
	{
		internal static Admob instance;
		public static Admob Instance() => instance ?? (instance = new Admob());

		public AdmobEventHandler rewardedVideoEventHandler;
		public string banner;
		public bool interstitialReady, rewardedReady;
		public bool viewerSkips; // set by a test's own call: a shown rewarded video then reports no reward

		public void initAdmob(string bannerID, string interstitialID) { }
		public void setTesting(bool testing) { }
		public void loadRewardedVideo(string rewardedID) => rewardedReady = true;
		public void loadInterstitial() { interstitialReady = true; }
		public bool isInterstitialReady() => interstitialReady;
		public bool isRewardedVideoReady() => rewardedReady;

		public void showBannerRelative(AdSize size, AdPosition position, int margin, string name)
		{
			banner = name;
			Console.WriteLine("AdMob banner shown");
		}

		public void removeBanner(string name) { if (banner == name) banner = null; }

		public void showInterstitial()
		{
			if (!interstitialReady) return;
			interstitialReady = false;
			Console.WriteLine("AdMob interstitial shown");
		}

		public void showRewardedVideo()
		{
			if (!rewardedReady) return;
			rewardedReady = false;
			Console.WriteLine("AdMob rewarded video shown");
			if (!viewerSkips) rewardedVideoEventHandler?.Invoke("onRewarded", "");
		}
	}
}

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions { public Action<ShowResult> resultCallback; }

	public static class Advertisement
	{
		public static bool isSupported = true;
		public static ShowResult viewerResult; // how the viewer ends a shown ad; a test's own call may change it
		static bool ready;

		internal static void Reset() { ready = false; viewerResult = ShowResult.Finished; }
		public static void Initialize(string gameId, bool testMode) => ready = true;
		public static bool IsReady(string placementId = null) => ready;

		public static void Show(string placementId = null, ShowOptions options = null)
		{
			var result = ready ? viewerResult : ShowResult.Failed;
			if (ready) Console.WriteLine("Unity Ads shown " + placementId);
			ready = false;
			if (options != null) options.resultCallback(result);
		}
	}
}
