/*
 * Connects a singleton to the KATracking ad SDK and to AppsFlyer launch tracking. Awake registers
 * the AppsFlyer key and ID and reports a launch. OnEnable initializes the SDK and subscribes
 * handlers to its splash, banner, interstitial and reward-video events, and OnDisable removes the
 * same handlers. Most handlers only log; the interstitial dismiss and click handlers restore
 * Time.timeScale and unpause GameManager. The public methods pass the fixed slot IDs to the SDK to
 * load, show, hide or destroy ads.
 */
using System;
using KATrackingAD;
using UnityEngine;

public class AddsManager : Singleton<AddsManager> {

	private const string APPS_FLYER_ID = "YOUR_APPSFLYER_APP_ID";

	private const string APPS_FLYER_DEV_KEY = "YOUR_APPSFLYER_DEV_KEY";

	private const string APP_ID = "YOUR_AD_APP_ID";

	private const string CHANNEL_ID = "YOUR_AD_CHANNEL_ID";

	private const string SPLASH_SLOTID = "YOUR_SPLASH_SLOT_ID";

	private const string BANNER_SLOTID = "YOUR_BANNER_SLOT_ID";

	private const string INTERSTITIAL_SLOTID = "YOUR_INTERSTITIAL_SLOT_ID";

	private const string VIDEO_SLOTID = "YOUR_VIDEO_SLOT_ID";

	/// <summary>
	/// Set true by InterstitialLoadSuccess and cleared at the start of ShowInterstitial; this class
	/// never reads it, so callers check it before asking for an interstitial.
	/// </summary>
	public bool canShowInterstetial;

	/// <summary>
	/// Initialized when the manager is constructed, so before any video it holds the creation time;
	/// only RewardVideoADPresentSuccess updates it.
	/// </summary>
	public DateTime timeWatchedLastVideo = DateTime.Now;

	public delegate void SimpleCallback();

	/// <summary>
	/// Raised by RewardVideoPresentComplete when the SDK reports that a reward video finished.
	/// </summary>
	public event SimpleCallback OnVideoSucess;

	/// <summary>
	/// The key and app ID are set before trackAppLaunch so the launch is reported under them.
	/// </summary>
	protected override void SingletonAwake() {
		AppsFlyer.setAppsFlyerKey(APPS_FLYER_DEV_KEY);
		AppsFlyer.setAppID(APPS_FLYER_ID);
		AppsFlyer.trackAppLaunch();
		Debug.Log("start....");
	}

	public void Init() {
		KATracking.init(APP_ID, CHANNEL_ID);
	}

	/// <summary>
	/// Init runs on every enable, so a disable and enable cycle reinitializes the SDK as well as
	/// resubscribing.
	/// </summary>
	private void OnEnable() {
		Init();
		setupDelegates();
	}

	private void OnDisable() {
		removeDelegates();
	}

	/// <summary>
	/// Must mirror setupDelegates entry for entry; a handler left out here would stay attached to
	/// the static KATracking events after disable and be added a second time on the next enable.
	/// </summary>
	private void removeDelegates() {
		KATracking.interstitialADLoadSuccess -= InterstitialLoadSuccess;
		KATracking.interstitialADClick -= interstitialADClick;
		KATracking.interstitialADLoadFail -= interstitialLoadFailed;
		KATracking.interstitialADPresent -= interstitialADPresent;
		KATracking.interstitialADDismiss -= interstitialADDismiss;
		KATracking.splashADClick -= splashADClick;
		KATracking.splashADDismiss -= splashDismiss;
		KATracking.splashPresentFail -= splashPresentFail;
		KATracking.splashPresentSuccess -= splashPresentSuccess;
		KATracking.rewardVideoADPresentComplete -= RewardVideoPresentComplete;
		KATracking.rewardVideoADPresentFail -= rewardVideoADPresentFail;
		KATracking.rewardVideoADPresentSkip -= rewardVideoADPresentSkip;
		KATracking.rewardVideoADPresentSuccess -= RewardVideoADPresentSuccess;
		KATracking.bannerPresentScreen -= bannerBeClicked;
		KATracking.bannerLoadFailed -= bannerLoadFailed;
		KATracking.bannerLoadComplete -= bannerLoadComplete;
		KATracking.bannerPresentScreenDismissed -= bannerPresentScreenDismissed;
	}

	/// <summary>
	/// Each enable adds every handler exactly once; because OnDisable removes the same set,
	/// handlers do not pile up across enable cycles as long as both lists match.
	/// </summary>
	private void setupDelegates() {
		KATracking.interstitialADLoadSuccess += InterstitialLoadSuccess;
		KATracking.interstitialADClick += interstitialADClick;
		KATracking.interstitialADLoadFail += interstitialLoadFailed;
		KATracking.interstitialADPresent += interstitialADPresent;
		KATracking.interstitialADDismiss += interstitialADDismiss;
		KATracking.splashADClick += splashADClick;
		KATracking.splashADDismiss += splashDismiss;
		KATracking.splashPresentFail += splashPresentFail;
		KATracking.splashPresentSuccess += splashPresentSuccess;
		KATracking.rewardVideoADPresentComplete += RewardVideoPresentComplete;
		KATracking.rewardVideoADPresentFail += rewardVideoADPresentFail;
		KATracking.rewardVideoADPresentSkip += rewardVideoADPresentSkip;
		KATracking.rewardVideoADPresentSuccess += RewardVideoADPresentSuccess;
		KATracking.bannerPresentScreen += bannerBeClicked;
		KATracking.bannerLoadFailed += bannerLoadFailed;
		KATracking.bannerLoadComplete += bannerLoadComplete;
		KATracking.bannerPresentScreenDismissed += bannerPresentScreenDismissed;
	}

	private void bannerBeClicked(string slotID) {
		log("bannerBeClicked,slotID: " + slotID);
	}

	private void bannerLoadFailed(string slotID, string reason) {
		log("bannerLoadFailed, slotID: " + slotID + ", reason: " + reason);
	}

	private void bannerLoadComplete(string slotID) {
		log("bannerLoadComplete,slotID: " + slotID);
	}

	private void bannerPresentScreenDismissed(string slotID) {
		log("bannerPresentScreenDismissed,slotID: " + slotID);
	}

	private void interstitialADPresent(string slotID) {
		log("interstitialADPresent,slotID:" + slotID);
	}

	/// <summary>
	/// The game resumes here: timeScale goes back to 1 and GameManager, if present, is unpaused,
	/// undoing the pause applied in ShowInterstitial.
	/// </summary>
	private void interstitialADDismiss(string slotID) {
		log("interstitialADDismiss,slotID:" + slotID);
		Time.timeScale = 1f;
		if (Singleton<GameManager>.instance)
			Singleton<GameManager>.instance.UnpauseGame(true);
	}

	/// <summary>
	/// A click also resumes the game, so play continues whether the player dismisses the ad or
	/// clicks through it.
	/// </summary>
	private void interstitialADClick(string slotID) {
		log("interstitialADClick,slotID:" + slotID);
		Time.timeScale = 1f;
		if (Singleton<GameManager>.instance)
			Singleton<GameManager>.instance.UnpauseGame(true);
	}

	private void interstitialLoadFailed(string slotID, string reason) {
		log("interstitialLoadFailed,slotID:" + slotID + ",reason:" + reason);
	}

	private void splashADClick(string slotID) {
		log("splashADClick,slotID:" + slotID);
	}

	private void splashDismiss(string slotID) {
		log("splashDismiss,slotID:" + slotID);
	}

	private void splashPresentSuccess(string slotID) {
		log("splashPresentSuccess,slotID:" + slotID);
	}

	private void splashPresentFail(string slotID, string reason) {
		log("splashPresentFail,slotID:" + slotID + ",reason:" + reason);
	}

	private void rewardVideoADPresentFail(string reason) {
		log("rewardVideoADPresentFail,reason:" + reason);
	}

	private void rewardVideoADPresentSkip() {
		log("rewardVideoADPresentSkip");
	}

	private void log(string logMsg) {
		Debug.Log(logMsg);
	}

	/// <summary>
	/// Invokes OnVideoSucess only when it has subscribers, so a finished video with no listeners
	/// does nothing.
	/// </summary>
	private void RewardVideoPresentComplete() {
		if(OnVideoSucess != null){
			OnVideoSucess.Invoke();
		}
	}

	private void InterstitialLoadSuccess(string slotID) {
		canShowInterstetial = true;
	}

	private void RewardVideoADPresentSuccess() {
		timeWatchedLastVideo = DateTime.Now;
	}

	public void LoadInterstitial() {
		KATracking.loadInterstitial(INTERSTITIAL_SLOTID);
	}

	/// <summary>
	/// The flag is cleared first, so it reads true again only after the next
	/// InterstitialLoadSuccess. The game is paused without the pause menu or an audio pause; if no
	/// interstitial is ready it is unpaused at once, otherwise the dismiss or click handler
	/// unpauses it later.
	/// </summary>
	public void ShowInterstitial() {
		canShowInterstetial = false;
		if (Singleton<GameManager>.instance)
			Singleton<GameManager>.instance.PauseGame(openPauseMenu: false, pauseAudio: false);
		if (KATracking.isInterstitialAvaliable(INTERSTITIAL_SLOTID))
			KATracking.showInterstitial(INTERSTITIAL_SLOTID);
		else if (Singleton<GameManager>.instance)
			Singleton<GameManager>.instance.UnpauseGame(true);
	}

	public void showSplash() {
		log("showSplash...");
		KATracking.showSplash(SPLASH_SLOTID);
	}

	/// <summary>
	/// The x position is half of the first element of the SDK's screen size array (for example,
	/// 1080 gives 540), and y is fixed at 25.
	/// </summary>
	public void loadBanner() {
		log("loadBanner...");
		int[] deviceScreenSize = KATracking.getDeviceScreenSize();
		KATracking.loadAndPresentBanner(BANNER_SLOTID, KATracking.BANNER_SIZE.SMART_BANNER, deviceScreenSize[0] / 2, 25);
	}

	public void showBanner() {
		log("showBanner...");
		KATracking.showBanner(BANNER_SLOTID);
	}

	public void hideBanner() {
		log("hideBanner...");
		KATracking.hideBanner(BANNER_SLOTID);
	}

	public void removeAndDestroyBanner() {
		log("removeAndDestroyBanner...");
		KATracking.removeAndDestroyBanner(BANNER_SLOTID);
	}

	public void ShowSplash() {
		KATracking.showSplash(SPLASH_SLOTID);
	}

	/// <summary>
	/// Shows a video only when the SDK reports one ready; otherwise it only logs, so OnVideoSucess
	/// is not raised.
	/// </summary>
	public void ShowRewardVideoAD() {
		if (KATracking.isRewardVideoADAvaliable())
			KATracking.showRewardVideoAD();
		else
			Debug.Log("Video not available");
	}

}
