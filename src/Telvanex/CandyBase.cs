using System;
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Telvanex;
using Telvanex.A7;

namespace Telvanex {

public class CandyBase : MonoBehaviour
{
	private const float _inchToCm = 2.54f;

	public AudioClip popupOpenSound;
	public AudioClip popupCloseSound;
	public AudioClip sceneReturnSound;
	public AudioClip storePurchaseSound;

	public string FYBER_ID;
	public string FYBER_TOKEN;

	private FyberPlugin.BannerAd _bannerAd;
	private FyberPlugin.Ad _interstitialAd;
	private FyberPlugin.Ad _rewardedVideoAd;
	private bool _viewingOrLoadingAds;
	private Queue<CandyFyberLoadQueue> _fyberLoadQueue;

	protected string bundleID = string.Empty;

	private static bool _blockInteraction;
	private DateTime _appStartedOn;
	private bool _appTimeSaved;

	private bool _started;
	private float _dragThresholdCM = 0.12f;
	private int _salt = -1;
	private bool _isDeviceAllowedToLandscapeLeft, _isDeviceAllowedToLandscapeRight, _isDeviceAllowedToPortrait, _isDeviceAllowedToPortraitUpsideDown;
	private ScreenOrientation _deviceCurrentOrientationSetting;

	protected bool firstRun;

	public string productName, versionString, marketplaceUrl;

	public bool previousWasCover;
	public CandyScene currentScene;
	public Stack<CandyScene> previousSceneStack;
	public Stack<CandySlideDirection> previousRevealDirectionStack;
	public HashSet<CandyScene> exitOnlyScenes;

	public CandyPopup currentPopup;
	private bool _noAds;
	public bool noAds { get { return _noAds; } set {
			_noAds = value;
			CryptoPlayerPrefs.SetInt("noAds", _noAds ? 1 : 0);
			if (_noAds) {
					HideBanner();
			} else {
				ShowBanner();
			}
		}
	}

	public bool videoAdNowShowing;

	private static bool _quitDialogVisible = false;

	public static void DebugLog(string text){
	}

	private UnityEngine.EventSystems.EventSystem _eventSystem;

	public static void LogFlurryEvent(string flurryEventName) {
		KHD.FlurryAnalytics.Instance.LogEvent(flurryEventName);
	}

	public static void LogFlurryEventWithParameters(string flurryEventName, Dictionary <string,string> parameters) {
		KHD.FlurryAnalytics.Instance.LogEventWithParameters(flurryEventName, parameters);
	}

	public virtual void Awake()
	{
		CryptoPlayerPrefs.setSalt(salt);
		CryptoPlayerPrefs.useRijndael(true);
		CryptoPlayerPrefs.useXor(true);
		_appTimeSaved = false;
		_appStartedOn = System.DateTime.UtcNow;
	}

	public virtual void Start()
	{
		instance = this;

		var fyber = FyberPlugin.Fyber.With(FYBER_ID)
									 .WithSecurityToken(FYBER_TOKEN)
									 .Start();

		#if UNITY_ANDROID
		fyber.NotifyUserOnCompletion(false);
		fyber.NotifyUserOnReward(false);
		#endif

		exitOnlyScenes = new HashSet<CandyScene>();
		previousSceneStack = new Stack<CandyScene>();
		previousRevealDirectionStack = new Stack<CandySlideDirection>();

		firstRun = !CryptoPlayerPrefs.HasKey("firstRun") || CryptoPlayerPrefs.GetString("firstRun").Equals("true") ? true : false;
		if(firstRun)
		{
			InitPrefs();
		}else{
			_noAds = CryptoPlayerPrefs.GetInt("noAds") == 1;
		}

		_started = true;
	}

	private void StartAfterStart(){
		if (_eventSystem == null) {
			_eventSystem = UnityEngine.GameObject.Find("EventSystem").GetComponent<UnityEngine.EventSystems.EventSystem>();
		}

		SetDragThreshold();

		CancelNotifications();

		_fyberLoadQueue = new Queue<CandyFyberLoadQueue>();

		if(!noAds){
			_fyberLoadQueue.Enqueue(CandyFyberLoadQueue.BANNER);
			_fyberLoadQueue.Enqueue(CandyFyberLoadQueue.INTERSTITIAL);
			_fyberLoadQueue.Enqueue(CandyFyberLoadQueue.REWARDED_VIDEO);
			InvokeRepeating("FyberQueuePoll", 0F, 5F);
		}
	}

	public virtual void Update()
	{
		if (_started) {
			_started = false;
			StartAfterStart();
		}
		AndroidBackButton();
	}

	private void SetDragThreshold(){
		if (_eventSystem != null) {
			_eventSystem.pixelDragThreshold = (int)(_dragThresholdCM * Screen.dpi / _inchToCm);
		}
	}

	private void OnEnable()
	{
		FyberPlugin.FyberCallback.NativeError += OnNativeExceptionReceivedFromSDK;
		FyberPlugin.FyberCallback.AdAvailable += OnAdAvailable;
		FyberPlugin.FyberCallback.AdNotAvailable += OnAdNotAvailable;
		FyberPlugin.FyberCallback.RequestFail += OnRequestFail;
		FyberPlugin.FyberCallback.AdStarted += OnAdStarted;
		FyberPlugin.FyberCallback.AdFinished += OnAdFinished;
	}

	private void OnDisable()
	{
		FyberPlugin.FyberCallback.NativeError -= OnNativeExceptionReceivedFromSDK;
		FyberPlugin.FyberCallback.AdAvailable -= OnAdAvailable;
		FyberPlugin.FyberCallback.AdNotAvailable -= OnAdNotAvailable;
		FyberPlugin.FyberCallback.RequestFail -= OnRequestFail;
		FyberPlugin.FyberCallback.AdStarted -= OnAdStarted;
		FyberPlugin.FyberCallback.AdFinished -= OnAdFinished;

		_viewingOrLoadingAds = false;
	}

	public void OnNativeExceptionReceivedFromSDK(string message)
	{
		DebugLog("******** Fyber Native SDK Exception with Message: " + message);
		_viewingOrLoadingAds = false;
	}

	private void OnRequestFail(FyberPlugin.RequestError error)
	{
		DebugLog("******** Fyber Request Fail Error with Message: " + error.Description + "\n\nERROR:\n" + error.ToString());
		_viewingOrLoadingAds = false;
	}

	private void OnAdNotAvailable(FyberPlugin.AdFormat adFormat)
	{
		switch(adFormat){
				case FyberPlugin.AdFormat.BANNER:
					DebugLog("******** Fyber Request For Banner resulted in AdNotAvailable!");
					_bannerAd = null;
					_fyberLoadQueue.Enqueue(CandyFyberLoadQueue.BANNER);
					break;
				case FyberPlugin.AdFormat.INTERSTITIAL:
					DebugLog("******** Fyber Request For Interstitial resulted in AdNotAvailable!");
					_interstitialAd = null;
					_fyberLoadQueue.Enqueue(CandyFyberLoadQueue.INTERSTITIAL);
					break;
				case FyberPlugin.AdFormat.REWARDED_VIDEO:
					DebugLog("******** Fyber Request For Rewarded Video resulted in AdNotAvailable!");
					_rewardedVideoAd = null;
					_fyberLoadQueue.Enqueue(CandyFyberLoadQueue.REWARDED_VIDEO);
					break;
		}
		_viewingOrLoadingAds = false;
	}

	private void OnAdAvailable(FyberPlugin.Ad ad)
	{
		switch(ad.AdFormat){
				case FyberPlugin.AdFormat.BANNER:
					_bannerAd = ad as FyberPlugin.BannerAd;
					DebugLog("******** Fyber Request For Banner worked, STARTing Banner!");
					_bannerAd.Start();
					break;
				case FyberPlugin.AdFormat.INTERSTITIAL:
					DebugLog("******** Fyber Request For Interstitial worked, CACHED!");
					_interstitialAd = ad;
					break;
				case FyberPlugin.AdFormat.REWARDED_VIDEO:
					DebugLog("******** Fyber Request For Rewarded Video worked, CACHED!");
					_rewardedVideoAd = ad;
					break;
		}
		_viewingOrLoadingAds = false;
	}

	private void OnAdStarted(FyberPlugin.Ad ad)
	{
		switch(ad.AdFormat){
			case FyberPlugin.AdFormat.INTERSTITIAL:
				DebugLog("******** Fyber Interstitial STARTED!");
				Main.MainInstance().ToggleMusic(false);
				break;
			case FyberPlugin.AdFormat.REWARDED_VIDEO:
				DebugLog("******** Fyber Rewarded Video STARTED!");
				Main.MainInstance().ToggleMusic(false);
				break;
		}
	}

	private void OnAdFinished(FyberPlugin.AdResult result)
	{
		DebugLog("*** ---- result: " + result + " -- status: " + result.Status + " -- message: " + result.Message);
		switch(result.AdFormat){
			case FyberPlugin.AdFormat.INTERSTITIAL:
				DebugLog("******** Fyber Interstitial CLOSED with result: " + result.Status + " and message: " + result.Message);
				_fyberLoadQueue.Enqueue(CandyFyberLoadQueue.INTERSTITIAL);
				break;
			case FyberPlugin.AdFormat.REWARDED_VIDEO:
				DebugLog("******** Fyber Rewarded Video CLOSED with result: " + result.Status + " and message: " + result.Message);
				if(result.Message.Equals("CLOSE_FINISHED")){
					RewardForVideoWatched();
				}
				_fyberLoadQueue.Enqueue(CandyFyberLoadQueue.REWARDED_VIDEO);
				break;
		}
		_viewingOrLoadingAds = false;
	}

	public virtual void RewardForVideoWatched(){
		
	}

	private void LoadInterstitial(){
		if(_viewingOrLoadingAds){
			DebugLog("******** Fyber is already busy, ABORT!");
			return;
		}

		_viewingOrLoadingAds = true;
		if(_interstitialAd == null){
			FyberPlugin.InterstitialRequester.Create().Request();	
		}else{
			if(_fyberLoadQueue.Count > 0 && _fyberLoadQueue.Peek() == CandyFyberLoadQueue.INTERSTITIAL){
				_fyberLoadQueue.Dequeue();
			}
			_viewingOrLoadingAds = false;
		}
	}

	public bool IsInterstitialAdAvailable(){
		bool isAvailable = _interstitialAd == null ? false : true;
		DebugLog("******** Fyber is Interstitial Ad AVAILABLE? " + isAvailable);
		if(_viewingOrLoadingAds){
			DebugLog("******** Fyber is already busy, ABORT!");
			return false;
		}
		if(!isAvailable){
			DebugLog("******** Fyber NO Interstitial Ad - trying to load for the next time!");
			_fyberLoadQueue.Enqueue(CandyFyberLoadQueue.INTERSTITIAL);
		}
		return isAvailable;
	}

	public bool PresentInterstitial()
	{
		DebugLog("******** Fyber trying to SHOW Interstitial");
		if(_viewingOrLoadingAds){
			DebugLog("******** Fyber is ALREADY BUSY!");
			return false;
		}

		bool present = false;
		if (_interstitialAd != null){
			_viewingOrLoadingAds = true;
			present = true;
			DebugLog("******** Fyber WILL SHOW Interstitial");
			_interstitialAd.Start();
			_interstitialAd = null;
		}else{
			DebugLog("******** Fyber NO Interstitial - trying to load for the next time!");
			_fyberLoadQueue.Enqueue(CandyFyberLoadQueue.INTERSTITIAL);
		}
		return present;
	}

	private void LoadRewardedVideo()
	{
		if(_viewingOrLoadingAds){
			DebugLog("******** Fyber is already busy, ABORT!");
			return;
		}

		_viewingOrLoadingAds = true;
		if(_rewardedVideoAd == null){
			FyberPlugin.RewardedVideoRequester.Create().Request();	
		}else{
			if(_fyberLoadQueue.Count > 0 && _fyberLoadQueue.Peek() == CandyFyberLoadQueue.REWARDED_VIDEO){
				_fyberLoadQueue.Dequeue();
			}
			_viewingOrLoadingAds = false;
		}
	}

	public bool IsRewardedVideoAvailable(){
		bool isAvailable = _rewardedVideoAd == null ? false : true;
		DebugLog("******** Fyber is Rewarded Video AVAILABLE? " + isAvailable);
		if(_viewingOrLoadingAds){
			DebugLog("******** Fyber is already busy, ABORT!");
			return false;
		}
		if(!isAvailable){
			DebugLog("******** Fyber NO Rewarded Video - trying to load for the next time!");
			_fyberLoadQueue.Enqueue(CandyFyberLoadQueue.REWARDED_VIDEO);
		}
		return isAvailable;
	}

	public bool PresentRewardedVideo()
	{
		DebugLog("******** Fyber trying to SHOW Rewarded Video");
		if(_viewingOrLoadingAds){
			DebugLog("******** Fyber is already busy, ABORT!");
			return false;
		}
		bool present = false;
		if (_rewardedVideoAd != null)
		{
			_viewingOrLoadingAds = true;
			present = true;
			DebugLog("******** Fyber WILL SHOW Rewarded Video");
			_rewardedVideoAd.Start();
			_rewardedVideoAd = null;
		}
		return present;
	}
	
	public void FyberQueuePoll(){
		DebugLog("******** Fyber POLLING queue with size " + _fyberLoadQueue.Count);
		if(_viewingOrLoadingAds){
			DebugLog("******** Fyber is already busy, ABORT!");
			return;
		}

		if(_fyberLoadQueue.Count > 0){
			CandyFyberLoadQueue queueAd = _fyberLoadQueue.Dequeue();
			switch(queueAd){
				case CandyFyberLoadQueue.BANNER:
					ShowBanner();
					break;
				case CandyFyberLoadQueue.INTERSTITIAL:
					LoadInterstitial();
					break;
				case CandyFyberLoadQueue.REWARDED_VIDEO:
					LoadRewardedVideo();
					break;
			}
		}
	}

	public static void GameWait(float duration, GameObject dummyObject, System.Action handler){
		dummyObject.transform.DOScale(dummyObject.transform.localScale, duration).OnComplete(() => handler());
	}

	public virtual void TouchDownOnGUI()
	{
		BlockInteraction();
	}
	
	public virtual void TouchUpOnGUI()
	{
		UnblockInteraction();	
	}

	public static bool IsInteractionBlocked()
	{
		return _blockInteraction;
	}
	
	public static void BlockInteraction()
	{
		_blockInteraction = true;
	}
	
	public static void UnblockInteraction()
	{
		_blockInteraction = false;
	}

	protected virtual void InitPrefs()
	{
		CryptoPlayerPrefs.SetString("firstRun", "false");
		CryptoPlayerPrefs.SetString("demo", "telvanex");
		CryptoPlayerPrefs.SetInt("isMuted", 0);
		
		CryptoPlayerPrefs.SetInt("hasLeftReview", 0);
		CryptoPlayerPrefs.SetInt("reviewNever", 0);
		CryptoPlayerPrefs.SetLong("reviewTimeStamp", 0);

		CryptoPlayerPrefs.SetInt("facebookLikedApp", 0);
		CryptoPlayerPrefs.SetInt("facebookLikedCompany", 0);
		CryptoPlayerPrefs.SetInt("twitterFollowedCompany", 0);

		CryptoPlayerPrefs.SetInt("noAds", 0);
		_noAds = false;
		CryptoPlayerPrefs.SetLong("candyStoreLastOfferTimeStamp", System.DateTime.UtcNow.AddHours(-24).ToFileTime());
		CryptoPlayerPrefs.Save();
	}

	protected virtual void AndroidBackButton(){
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			if (currentPopup != null){
				currentPopup.Close();
			}else if(currentScene != null){
				if((exitOnlyScenes != null && exitOnlyScenes.Contains(currentScene)) && currentScene.gameObject.activeSelf && !_blockInteraction){
					if(!_quitDialogVisible){
						_quitDialogVisible = true;
						AndroidDialog.Create("Quit?", "Are you sure you want to quit the game?").ActionComplete += OnDialogCloseQuitApplication;
					}
				}else if(currentScene.gameObject.activeSelf && previousSceneStack.Count > 0 && !_blockInteraction){
					CandySlideDirection slideDirection = previousRevealDirectionStack.Pop();
					CandySlideDirection oppositeSlideDirection = slideDirection == CandySlideDirection.Right ? CandySlideDirection.Left : slideDirection == CandySlideDirection.Left ? CandySlideDirection.Right : slideDirection == CandySlideDirection.Up ? CandySlideDirection.Down : CandySlideDirection.Up;

					if(previousWasCover){
						previousRevealDirectionStack.Push(slideDirection);
						currentScene.SlideOut(oppositeSlideDirection);
					}else{
						currentScene.SlideOut(oppositeSlideDirection);
						previousSceneStack.Pop().SlideIn(oppositeSlideDirection);
					}
				}
			}
		}
	}

    private static void OnDialogCloseQuitApplication(AndroidDialogResult result)
    {
        DebugLog("QUITING??? : " + result);
        switch (result)
        {
            case AndroidDialogResult.YES:
                instance.ExitingApp();   
              	Application.Quit();
            break;
			case AndroidDialogResult.NO:
                 _quitDialogVisible = false;
			break;
        }
    }
	
	protected virtual void ExitingApp()
	{
		UpdateNotifications();
		SaveTime();
	}

	private void SaveTime()
	{
		if(_appTimeSaved){
			return;
		}

		long seconds = Convert.ToInt64((System.DateTime.UtcNow - _appStartedOn).TotalSeconds);
		if(CryptoPlayerPrefs.HasKey("userCumulativeSecondsInApp")){
			seconds += CryptoPlayerPrefs.GetLong("userCumulativeSecondsInApp");
		}

		CryptoPlayerPrefs.SetLong("userCumulativeSecondsInApp", seconds);
		CryptoPlayerPrefs.Save();

		CandyBase.DebugLog("SAVED TIME: " + seconds);
		_appTimeSaved = true;
	}

	public static int UserMinutesInApp()
	{
		long seconds = Convert.ToInt64((System.DateTime.UtcNow - instance._appStartedOn).TotalSeconds);
		if(CryptoPlayerPrefs.HasKey("userCumulativeSecondsInApp")){
			seconds += CryptoPlayerPrefs.GetLong("userCumulativeSecondsInApp");
		}

		return Mathf.RoundToInt(seconds / 60f);
	}
	
	protected virtual void UpdateNotifications()
	{	
		CandyBase.DebugLog("**NOTIFICATIONS SET FROM EXITING!!!");
	}

	protected virtual void CancelNotifications(){
		CandyBase.DebugLog("CANCELLING NOTIFICATIONS ALL AT ONCE!!");
		SA.Common.Pattern.Singleton<AndroidNotificationManager>.Instance.CancelAllLocalNotifications();
	}
	
	private System.Collections.IEnumerator OnApplicationPause(bool pauseStatus)
	{
		DebugLog("*******APPLICATION PAUSE: "+pauseStatus+"\n***********");
		if (pauseStatus)
		{
			DebugLog("PAUSING!!!");
			Main.MainInstance().ToggleMusic(false);

			if(!instance.videoAdNowShowing && CandyBase.OPEN_EXTERNAL == CandyExternal.NONE){
				ExitingApp();
			}else if(instance.videoAdNowShowing){
				SaveTime();
				_isDeviceAllowedToLandscapeLeft = Screen.autorotateToLandscapeLeft;
				_isDeviceAllowedToLandscapeRight = Screen.autorotateToLandscapeRight;
				_isDeviceAllowedToPortrait = Screen.autorotateToPortrait;
				_isDeviceAllowedToPortraitUpsideDown = Screen.autorotateToPortraitUpsideDown;
				_deviceCurrentOrientationSetting = Screen.orientation;
				DebugLog("**VIDEO SHOWING PAUSING!!!");
			}
		}
		else
		{
			DebugLog("RESUMING!!!");
			Main.MainInstance().ToggleMusic(Main.MainInstance().musicOn);
			if(instance.videoAdNowShowing){ 
				Main.MainInstance().UnblockInteraction();
				instance.videoAdNowShowing = false;
				Screen.autorotateToLandscapeLeft = _isDeviceAllowedToLandscapeLeft;
				Screen.autorotateToLandscapeRight = _isDeviceAllowedToLandscapeRight;
				Screen.autorotateToPortrait = _isDeviceAllowedToPortrait;
				Screen.autorotateToPortraitUpsideDown = _isDeviceAllowedToPortraitUpsideDown;
				Screen.orientation = _deviceCurrentOrientationSetting;
				DebugLog("**VIDEO ENDED RESUMING!!!");
				_appStartedOn = System.DateTime.UtcNow;
				_appTimeSaved = false;
			}else if(CandyBase.OPEN_EXTERNAL == CandyExternal.NONE){
				CancelNotifications();
				_appStartedOn = System.DateTime.UtcNow;
				_appTimeSaved = false;

				Main.MainInstance().CheckDeepReward();
			}
			CandyBase.OPEN_EXTERNAL = CandyExternal.NONE;
		}
		yield return new WaitForFixedUpdate();
		DebugLog("AFTER YIELD!");
	}
	
	private byte[] _hash;
	public byte[] hash
	{
		get
		{
			if (_hash == null) {
				System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider ();
				_hash = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(bundleID + SystemInfo.deviceModel + SystemInfo.graphicsDeviceName));
			}
			
			return _hash;
		}
		
		set
		{
			_hash = value;
		}
	}
	
	public static CandyExternal OPEN_EXTERNAL;

	public int salt
	{
		get
		{
			if (_salt == -1) {
				int saltInt = 0;
				int loopCount = (int)System.Math.Ceiling((double)hash.Length / 4.0);
				for (int i = 0; i < loopCount; i++) {
					byte byte1 = (((i * 4) < hash.Length)  ? hash[(i * 4)] : (byte)0);
					byte byte2 = ((((i * 4) + 1) < hash.Length) ? hash[(i * 4) + 1] : (byte)0);
					byte byte3 =  ((((i * 4) + 2) < hash.Length) ? hash[(i * 4) + 2] : (byte)0);
					byte byte4 = ((((i * 4) + 3) < hash.Length) ? hash[(i * 4) + 3] : (byte)0);
					
					saltInt += (byte1 + (byte2 << 8) + (byte3 << 16) + (byte4 << 24));
				}
				_salt = System.Math.Abs(saltInt);
			}
			
			return _salt;
		}
	}

	public static CandyBase instance;

	public void ShowBanner(){
		DebugLog("****************** Requested Banner to SHOW");
		if(noAds || !Main.MainInstance().eligibleForAds){
			return;
		}

		if(_viewingOrLoadingAds){
			DebugLog("******** Fyber is already busy, ABORT!");
			return;
		}

		if(_bannerAd == null){
			_viewingOrLoadingAds = true;
			DebugLog("****************** Banner to be CREATED");
			FyberPlugin.BannerRequester.Create().WithNetworkSize(FyberPlugin.AdMobNetworkBannerSizes.BANNER).Request();
		}else{
			if(_fyberLoadQueue.Count > 0 && _fyberLoadQueue.Peek() == CandyFyberLoadQueue.BANNER){
				_fyberLoadQueue.Dequeue();
			}
			DebugLog("****************** Banner WILL show");
			_bannerAd.Show();
		}
	}

	public void HideBanner(){
		DebugLog("****************** Requested Banner to HIDE");
		if(_bannerAd == null){
			return;
		}
		DebugLog("****************** Banner WILL hide");
		_bannerAd.Hide();
	}
}

}
