// Stand-in for the KATracking ad network SDK: ads load and show at once, answering with the SDK's callbacks; each call prints.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace KATrackingAD
{
	public static class KATracking
	{
		public enum BANNER_SIZE { SMART_BANNER }

		public static event Action<string> interstitialADLoadSuccess, interstitialADClick, interstitialADPresent, interstitialADDismiss;
		public static event Action<string, string> interstitialADLoadFail, splashPresentFail, bannerLoadFailed;
		public static event Action<string> splashADClick, splashADDismiss, splashPresentSuccess;
		public static event Action rewardVideoADPresentComplete, rewardVideoADPresentSkip, rewardVideoADPresentSuccess;
		public static event Action<string> rewardVideoADPresentFail;
		public static event Action<string> bannerPresentScreen, bannerLoadComplete, bannerPresentScreenDismissed;

		static readonly HashSet<string> loaded = new HashSet<string>();
		static readonly List<KeyValuePair<float, Action>> later = new List<KeyValuePair<float, Action>>();

		static KATracking()
		{
			Engine.AfterUpdate += Update;
			Engine.Resetting += () => { loaded.Clear(); later.Clear(); };
		}

		static void Log(string message)
		{
			Engine.Log("KATracking: " + message);
		}

		// Runs the callback one second of unscaled time from now (the time an ad stays on screen).
		static void AfterAd(Action action)
		{
			later.Add(new KeyValuePair<float, Action>(Time.unscaledTime + 1f, action));
		}

		static void Update()
		{
			foreach (KeyValuePair<float, Action> call in later.ToArray())
			{
				if (call.Key > Time.unscaledTime || !later.Remove(call)) continue;
				try { call.Value(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		public static void init(string appId, string channelId)
		{
			Log("init " + appId + " " + channelId);
		}

		public static void loadInterstitial(string slotId)
		{
			Log("loadInterstitial " + slotId);
			loaded.Add(slotId);
			if (interstitialADLoadSuccess != null) interstitialADLoadSuccess(slotId);
		}

		public static bool isInterstitialAvaliable(string slotId)
		{
			return loaded.Contains(slotId);
		}

		// A loaded interstitial shows once.
		public static void showInterstitial(string slotId)
		{
			Log("showInterstitial " + slotId);
			loaded.Remove(slotId);
			if (interstitialADPresent != null) interstitialADPresent(slotId);
			AfterAd(() => { if (interstitialADDismiss != null) interstitialADDismiss(slotId); });
		}

		public static void showSplash(string slotId)
		{
			Log("showSplash " + slotId);
			if (splashPresentSuccess != null) splashPresentSuccess(slotId);
			AfterAd(() => { if (splashADDismiss != null) splashADDismiss(slotId); });
		}

		public static int[] getDeviceScreenSize()
		{
			return new int[] { Screen.width, Screen.height };
		}

		public static void loadAndPresentBanner(string slotId, BANNER_SIZE size, int x, int y)
		{
			Log("loadAndPresentBanner " + slotId + " " + size + " at " + x + "," + y);
			if (bannerLoadComplete != null) bannerLoadComplete(slotId);
		}

		public static void showBanner(string slotId)
		{
			Log("showBanner " + slotId);
		}

		public static void hideBanner(string slotId)
		{
			Log("hideBanner " + slotId);
		}

		public static void removeAndDestroyBanner(string slotId)
		{
			Log("removeAndDestroyBanner " + slotId);
		}

		public static bool isRewardVideoADAvaliable()
		{
			return true;
		}

		public static void showRewardVideoAD()
		{
			Log("showRewardVideoAD");
			if (rewardVideoADPresentSuccess != null) rewardVideoADPresentSuccess();
			AfterAd(() => { if (rewardVideoADPresentComplete != null) rewardVideoADPresentComplete(); });
		}
	}

	public static class AppsFlyer
	{
		public static void setAppsFlyerKey(string key)
		{
			Engine.Log("AppsFlyer: setAppsFlyerKey " + key);
		}

		public static void setAppID(string appId)
		{
			Engine.Log("AppsFlyer: setAppID " + appId);
		}

		/// <summary>
		/// Only logs in this stub, unlike the AppsFlyer SDK, which reports the launch to its
		/// servers.
		/// </summary>
		public static void trackAppLaunch()
		{
			Engine.Log("AppsFlyer: trackAppLaunch");
		}
	}
}
