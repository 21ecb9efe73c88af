/*
 * Runs the game's startup, saved settings, progress display, notifications and screen layout, with
 * most state kept in CryptoPlayerPrefs keys that InitPrefs seeds. Start registers store products
 * and SDK callbacks, then sets _mainStarted so the first Update calls StartAfterStart once.
 * StartAfterStart loads the level table, sizes the layout to the screen, hides every panel, seeds
 * the scene stacks, applies any due notification reward and reads back saved settings, in that
 * order. UpdateNotifications schedules a shallow and a deep local notification and stores their
 * IDs and the deep due time, which CancelNotifications and the next launch's CheckDeepReward read.
 */
using Facebook.Unity;
using Telvanex.A7;
using System;
using System.Collections.Generic;
using DG.Tweening;
using SimpleJSON_Candy;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using SA.Common.Pattern;


namespace Telvanex.A7
{
	public partial class Main : CandyBase 
	{
		/// <summary>
		/// Setting this refreshes the whole home progress display, not just the score text:
		/// position label, percent text and dial rotation.
		/// </summary>
		public 		int	totalSophistication
		{
			get { return _totalSophistication; }
			set { 
				_totalSophistication = value;

				Home.instance.sophisticationText.text = string.Empty + value;

				// Progress comes from the saved currentPack and currentLevel prefs, not from the
				// value assigned, so any score change also re-reads where the player is.
				int levelsCompleted = LevelsCountAtPackAndLevel(CryptoPlayerPrefs.GetInt("currentPack"), CryptoPlayerPrefs.GetInt("currentLevel"));
				Home.instance.positionText.text = PositionForGameLevelsCompleted(levelsCompleted);

				// The percent is rounded to the nearest whole: 7 of 30 levels gives 23.3, so 23,
				// and 8 of 30 gives 26.7, so 27. The zero check guards against running before
				// LoadGameData fills the level count.
				int progressPercent = _totalGameLevels == 0 ? 0 : Mathf.RoundToInt(100f * levelsCompleted / _totalGameLevels);
				Home.instance.progressPercentText.text = string.Empty + progressPercent + "%";

				// Maps 0% to 90 degrees, 50% to 0 and 100% to -90, a half-turn sweep; for example
				// 23% gives 90 - 41.4 = 48.6 degrees.
				float angle = 90f - 180f * progressPercent / 100f;
				Home.instance.progressIndicator.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
			}
		}

		/// <summary>
		/// Writes the pref without calling Save, and needs _currentHintCountText, which
		/// StartAfterStart assigns before LoadSavedGame first sets this property.
		/// </summary>
		public int hintCount
		{
			get { return _hintCount; }
			set { 
				_hintCount = value; 
				CryptoPlayerPrefs.SetInt("hintCount", _hintCount);
				Home.instance.totalHintsText.text = string.Empty + _hintCount;

				// The in-game badge reads "+3" for three hints and is blank for zero or any
				// negative count.
				if (_hintCount > 0) {
					_currentHintCountText.GetComponent<UnityEngine.UI.Text>().text = "+" + _hintCount;
				}
				else {
					_currentHintCountText.GetComponent<UnityEngine.UI.Text>().text = string.Empty;
				}
			}
		}

		/// <summary>
		/// Only persists the count; it has no display side effects. CheckDeepReward and
		/// LoadSavedGame both assign it.
		/// </summary>
		public int hintsRewardedNeededToBeDisplayed
		{
			get { return _hintsRewardedNeededToBeDisplayed; }
			set { 
				_hintsRewardedNeededToBeDisplayed = value; 
				CryptoPlayerPrefs.SetInt("hintsRewardedNeededToBeDisplayed", _hintsRewardedNeededToBeDisplayed);
			}
		}

		/// <summary>
		/// All three conditions must hold: no-ads not bought, minutes in app strictly above
		/// playtimeMinutesBeforeAds, and current pack at or above packBeforeAds.
		/// </summary>
		public bool eligibleForAds 
		{
			get {
				bool ready = !CandyBase.instance.noAds && CandyBase.UserMinutesInApp() > MainInstance().playtimeMinutesBeforeAds && CryptoPlayerPrefs.GetInt("currentPack") >= MainInstance().packBeforeAds;
				CandyBase.DebugLog("ELIGIBLE FOR ADS??? " + ready);

				// Reading this getter has a side effect: the first true result logs the analytics
				// event and stores a marker key, so later true reads skip the event.
				if (ready && !CryptoPlayerPrefs.HasKey("adsTurnedOnForTheFirstTime"))
				{
					CandyBase.LogFlurryEvent("Ads Turned On For User");
					CryptoPlayerPrefs.SetInt("adsTurnedOnForTheFirstTime", 1);
					CryptoPlayerPrefs.Save();
				}

				return ready;
			}
		}

		/// <summary>
		/// Valid once Start has stored this object in CandyBase.instance; the cast fails for any
		/// other CandyBase subclass.
		/// </summary>
		public static Main MainInstance()
		{
			return (Main)instance;
		}

		public override void Awake()
		{
			// Assigned before base.Awake is called, so the value is already set while the base
			// class initializes.
			bundleID = "com.telvanex.apollo7";
			base.Awake ();
		}

		public override void Start()
		{
			// The base Start runs before this object is registered as the shared instance.
			base.Start();

			CandyBase.instance = this;

			// Keeps the device screen from dimming while the game runs.
			Screen.sleepTimeout = SleepTimeout.NeverSleep;

			InitStore ();

			#region --Apps Flyer--
			AppsFlyer.init ("YOUR_APPSFLYER_DEV_KEY");
			AppsFlyer.setAppID ("YOUR_APPSFLYER_APP_ID");
			AppsFlyer.createValidateInAppListener ("AppsFlyerTrackerCallbacks", "onInAppBillingSuccess", "onInAppBillingFailure");
			AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks", "didReceiveConversionData", "didReceiveConversionDataWithError");
			#endregion

			// Facebook
			SPFacebook.OnInitCompleteAction += FBSDKInited;
			Singleton<SPFacebook>.Instance.Init();

			// Preserve first timestamp values
			if (!CryptoPlayerPrefs.HasKey("lastRewardedTimeStamp"))
			{
				// Only a fresh key gets seeded, 600 seconds in the past as InitPrefs also does; an
				// existing timestamp is left as saved.
				CryptoPlayerPrefs.SetString("lastRewardedTimeStamp", DateTime.UtcNow.AddSeconds(-600.0).ToString());
				CryptoPlayerPrefs.Save();
			}

			// Read and cleared by the next Update, which defers the scene work to StartAfterStart.
			_mainStarted = true;
		}

		private void InitStore()
		{
			// Handlers are attached before Connect is called, so they are in place when billing
			// setup reports back.
			AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
			AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
			AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
			
			// Each of the five SKUs is added to the client before the single Connect call.
			GoogleProductTemplate iap1 = new GoogleProductTemplate();
			iap1.SKU = IAP1;
			AndroidInAppPurchaseManager.Client.AddProduct(iap1);
			
			GoogleProductTemplate iap2 = new GoogleProductTemplate();
			iap2.SKU = IAP2;
			AndroidInAppPurchaseManager.Client.AddProduct(iap2);
			
			GoogleProductTemplate iap3 = new GoogleProductTemplate();
			iap3.SKU = IAP3;
			AndroidInAppPurchaseManager.Client.AddProduct(iap3);
			
			GoogleProductTemplate iap4 = new GoogleProductTemplate();
			iap4.SKU = IAP4;
			AndroidInAppPurchaseManager.Client.AddProduct(iap4);
			
			GoogleProductTemplate iap5 = new GoogleProductTemplate();
			iap5.SKU = IAP5;
			AndroidInAppPurchaseManager.Client.AddProduct(iap5);
			
			AndroidInAppPurchaseManager.Client.Connect();
		}

		/// <summary>
		/// Called once from Update. Order matters: LoadGameData sets _totalGameLevels before the
		/// totalSophistication setter divides by it, Resize needs _background, CheckDeepReward
		/// updates the pending-hint pref before LoadSavedGame reads it, and the music pick needs
		/// the pack that LoadSavedGame sets.
		/// </summary>
		private void StartAfterStart()
		{
			// Get camera references
			foreach (Camera c in Camera.allCameras)
			{
				// Cameras are matched by exact name; the main camera's blur and the overlay camera
				// both start disabled.
				if (c.name.Equals("Main Camera"))
				{
					mainCamera = c;
					mainCameraBlur = c.GetComponent<BlurOptimized>();
					mainCameraBlur.enabled = false;
				}
				else if (c.name.Equals("Overlay Camera"))
				{
					overlayCamera = c;
					overlayCamera.enabled = false;
				}
			}

			_background = GameObject.Find("Background");
			_currentHintCountText = GameObject.Find("Current Hint Count");

			foreach (var tweenAnimation in _background.GetComponents<DOTweenAnimation>())
			{
				// Tweens are matched by id among the background's DOTweenAnimation components; a
				// field keeps its previous value if no id matches.
				if (tweenAnimation.tween.id.Equals("BG_Fade_OUT"))
					_bgFadeOutTween = tweenAnimation.tween;

				if (tweenAnimation.tween.id.Equals("BG_Fade_IN"))
					_bgFadeInTween = tweenAnimation.tween;
			}

			LoadGameData();
			Resize();
			Input.multiTouchEnabled = false;
			// Every screen and popup starts hidden; onboarding is shown again only while its step
			// is above -1.
			Home.instance.gameObject.SetActive(false);
			PackSelect.instance.gameObject.SetActive(false);
			LevelSelect.instance.gameObject.SetActive(false);
			Instructions.instance.gameObject.SetActive(false);
			SettingsPanelPopup.instance.gameObject.SetActive(false);
			StorePanelPopup.instance.gameObject.SetActive(false);
			FreeHintsPanelPopup.instance.gameObject.SetActive(false);
			MenuPanelPopup.instance.gameObject.SetActive(false);
			JpReview.instance.gameObject.SetActive(false);
			JpOnboard.instance.gameObject.SetActive(false);
			JpDictionaryDisclaimer.instance.gameObject.SetActive(false);
			SwipeWarn.instance.gameObject.SetActive(false);
			if(JpOnboard.instance.onBoardStep > -1)
			{
				JpOnboard.instance.Show();
			}
			// Home is recorded as the screen beneath the game with reveal direction Left, so the
			// first Back reverses it to Right: the game slides out right and Home slides in right.
			CandyBase.instance.exitOnlyScenes.Add(Home.instance);
			CandyBase.instance.previousSceneStack.Push(Home.instance);
			CandyBase.instance.previousRevealDirectionStack.Push(CandySlideDirection.Left);
			CandyBase.instance.currentScene = Game.instance;

			CheckDeepReward();
			LoadSavedGame();

			_background.GetComponent<AudioSource>().Stop();
			// The clip path is the music prefix followed by the integer value of the pack's
			// MusicForPack result.
			_background.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Music/a7_msc" + (int)MusicForPack((PACK_CAFES)LevelSelect.instance.currentPack));
			_background.GetComponent<AudioSource>().loop = true;
			_background.GetComponent<AudioSource>().Play();
			// DelayedStartup is invoked after this returns, so cell setup runs on a later frame,
			// once the game view is shown.
			Game.instance.InitAndShow();

			// Delayed startup for pack cell selection to work properly...weird, but yeah we'll go with this
			Invoke ("DelayedStartup", 0.01f);
		}

		public override void Update()
		{
			base.Update();

			// The flag is cleared before the call, so StartAfterStart runs only on the first
			// Update after Start.
			if (_mainStarted)
			{
				_mainStarted = false;
				StartAfterStart();
			}
		}

		private void DelayedStartup()
		{
			PackSelect.instance.SetupPackCells ();
			LevelSelect.instance.SetupLevelCells ();
		}

		/// <summary>
		/// Writes a default for every key this class reads, then saves once at the end.
		/// </summary>
		protected override void InitPrefs()
		{
			base.InitPrefs();

			CryptoPlayerPrefs.SetInt("musicOn", 1);
			musicOn = true;

			CryptoPlayerPrefs.SetInt("soundEffectsOn", 1);
			soundEffectsOn = true;

			CryptoPlayerPrefs.SetInt("voiceEffectsOn", 1);
			voiceEffectsOn = true;

			//for deciding when to show the popup dictionary review boost
			CryptoPlayerPrefs.SetString("gameCompletedBefore", "false");

			// lastPack and lastLevel start equal to the current pack and level, so LoadSavedGame's
			// fallback lands on the start level.
			CryptoPlayerPrefs.SetInt("lastPack", startPack);
			CryptoPlayerPrefs.SetInt("lastLevel", startLevel);

			CryptoPlayerPrefs.SetInt("currentPack", startPack);
			CryptoPlayerPrefs.SetInt("currentLevel", startLevel);

			// The hint count is written here, and LoadSavedGame later reads it back through the
			// hintCount setter.
			CryptoPlayerPrefs.SetInt("hintCount", startHints);
			CryptoPlayerPrefs.SetInt("hintsRewardedNeededToBeDisplayed", 0);
			CryptoPlayerPrefs.SetInt("totalSophistication", 0);
			CryptoPlayerPrefs.SetString("gameState", "{}");

			CryptoPlayerPrefs.SetInt("reviewRopeShouldShow", 1);

			CryptoPlayerPrefs.SetInt("deepNotificationHintsAwarded", 0);
			CryptoPlayerPrefs.SetString("deepNotificationDate", string.Empty);
			// -1 marks "no notification scheduled", the same value CancelNotifications checks for
			// and writes back.
			CryptoPlayerPrefs.SetInt("shallowNotificationID", -1);
			CryptoPlayerPrefs.SetInt("deepNotificationID", -1);

			CryptoPlayerPrefs.SetInt("onBoardStep", 1);

			CryptoPlayerPrefs.SetInt("dictionaryDisclaimerCount", 0);

			// Both ad timestamps start in the past, 300 and 600 seconds back, matching the seeding
			// done in Start.
			CryptoPlayerPrefs.SetString("lastInterstitialTimeStamp", DateTime.UtcNow.AddSeconds(-300.0).ToString());
			CryptoPlayerPrefs.SetString("lastRewardedTimeStamp", DateTime.UtcNow.AddSeconds(-600.0).ToString());

			CryptoPlayerPrefs.Save();
		}

		protected override void ExitingApp()
		{
			base.ExitingApp();
		}

		protected override void AndroidBackButton()
		{
			// Back is ignored while the onboarding, review or swipe-warning overlay is active.
			if (JpOnboard.instance.gameObject.activeSelf || JpReview.instance.gameObject.activeSelf || SwipeWarn.instance.gameObject.activeSelf)
			{
				return;
			}

			base.AndroidBackButton();
		}
		
		/// <summary>
		/// Awards the deep-notification hints once the stored due time has passed. With a reward of
		/// 3, an awarded total of 0 and a pending count of 2, the awarded total becomes 3 and the
		/// pending count 5. The date is cleared either way, so opening before it is due removes it
		/// without a reward.
		/// </summary>
		public void CheckDeepReward()
		{
			CandyBase.DebugLog("Notification Time is: " + CryptoPlayerPrefs.GetString("deepNotificationDate"));
			// The length check comes first because an empty string, from InitPrefs or an earlier
			// clear, means nothing is scheduled and must not be parsed.
			if (CryptoPlayerPrefs.GetString("deepNotificationDate").Length > 0 && DateTime.UtcNow > DateTime.Parse(CryptoPlayerPrefs.GetString("deepNotificationDate")))
			{
				CandyBase.DebugLog("Deep Notification and will reward hints!");

				CandyBase.LogFlurryEvent("Hints Rewarded - Deep Local Notification");
				CryptoPlayerPrefs.SetInt("deepNotificationHintsAwarded", CryptoPlayerPrefs.GetInt("deepNotificationHintsAwarded") + hintsRewardedForDeepNotification);
				// Adds to the saved pending-display count (LoadSavedGame has not read it yet)
				// through the setter, which persists it.
				hintsRewardedNeededToBeDisplayed = CryptoPlayerPrefs.GetInt("hintsRewardedNeededToBeDisplayed") + hintsRewardedForDeepNotification;
			}
			
			CryptoPlayerPrefs.SetString("deepNotificationDate", string.Empty);
			CryptoPlayerPrefs.Save();
		}

		// Local notifications
		protected override void UpdateNotifications()
		{
			base.UpdateNotifications();

			string shallowMessage = LocalNotificationShallowString();
			string deepMessage = LocalNotificationDeepString();

			int h = DateTime.Now.Hour; // h is 24 clock in int
			int m = DateTime.Now.Minute; // gets mins in hour
			int sec = 0; // seconds till notify

			// deep notification in 47 to 49 hours
			int deepSeconds = 169200 + UnityEngine.Random.Range(0, 7200); // ((60*60)*47) = 1 day and 23 hours
			
			// An empty message skips scheduling, and sec then stays 0, which only the log shows.
			if (shallowMessage.Length > 0)
			{
				// in the 4pm - 7pm time period
				if (h >= 16 && h < 19)
				{
					// send 3 to 4 hours from now
					sec = 3 * 60 * 60 + UnityEngine.Random.Range(0, 60 * 60);
				}
				// we are at or after 7pm
				else if (h >= 19)
				{
					// send 23 to 25 hours from now
					sec = 23 * 60 * 60 + UnityEngine.Random.Range(0, 2 * 60 * 60);
				}
				// less than 4pm, set to send between 7pm-8pm that night
				else
				{
					// h is time now, subtract that from 7pm (19:00 => seven in int) to get sec in between time periods
					sec = (19 - h) * 60 * 60 - m * 60 + UnityEngine.Random.Range(0, 60 * 60);
				}

				// The returned ID is kept so CancelNotifications can remove this notification
				// later.
				int shallowNotificationID = Singleton<AndroidNotificationManager>.Instance.ScheduleLocalNotification("Letter Soup", shallowMessage, sec);
				CryptoPlayerPrefs.SetInt("shallowNotificationID", shallowNotificationID);
			}

			// deep notification
			if (deepMessage.Length > 0)
			{
				// The deep due time is stored in UTC as now plus the same deepSeconds, and
				// CheckDeepReward compares it with UtcNow on a later launch.
				int deepNotificationID = Singleton<AndroidNotificationManager>.Instance.ScheduleLocalNotification("Letter Soup", deepMessage, deepSeconds);
				// Save and store the deep notifications's date and ID in the player prefs
				CryptoPlayerPrefs.SetString("deepNotificationDate", DateTime.UtcNow.AddSeconds(deepSeconds).ToString());
				CryptoPlayerPrefs.SetInt("deepNotificationID", deepNotificationID);
			}

			CryptoPlayerPrefs.Save();

			CandyBase.DebugLog("Shallow notification in " + sec + " seconds will be: \n" + shallowMessage + "\n");
			CandyBase.DebugLog("Deep notification in " + deepSeconds + " seconds will be: \n" + deepMessage + "\n");
		}

		/// <summary>
		/// Cancels only the IDs that are present and not -1, then resets both to -1 so a second
		/// call does nothing.
		/// </summary>
		protected override void CancelNotifications()
		{
			CandyBase.DebugLog("CANCELLING NOTIFICATIONS ONE BY ONE!!");
			// If we saved a shallow notification, cancel it
			int shallowID = CryptoPlayerPrefs.GetInt("shallowNotificationID");
			int deepID = CryptoPlayerPrefs.GetInt("deepNotificationID");

			if (CryptoPlayerPrefs.HasKey("shallowNotificationID") && shallowID != -1)
			{
				CandyBase.DebugLog("CANCELLING SHALLOW: " + shallowID);
				Singleton<AndroidNotificationManager>.Instance.CancelLocalNotification(shallowID, true);
			}

			if (CryptoPlayerPrefs.HasKey("deepNotificationID") && deepID != -1)
			{
				CandyBase.DebugLog("CANCELLING DEEP: " + deepID);
				Singleton<AndroidNotificationManager>.Instance.CancelLocalNotification(deepID, true);
			}

			// And then clear the stored shallow and deep notification IDs
			CryptoPlayerPrefs.SetInt("shallowNotificationID", -1);
			CryptoPlayerPrefs.SetInt("deepNotificationID", -1);
			CryptoPlayerPrefs.Save();
		}

		/// <summary>
		/// Picks one of five prompts from minutes in app modulo 5. For example, 37 minutes gives 2,
		/// the "soup-er word" line. The result is empty when the game has no word, and then no
		/// shallow notification is scheduled.
		/// </summary>
		private string LocalNotificationShallowString()
		{
			string result = string.Empty;

			// shallow format, minutes % 5
			if (Game.instance.shallowNotificationWord.Length > 0)
			{
				switch (CandyBase.UserMinutesInApp() % 5)
				{
				   //the % 5 sorts the different prompts
				    case 0:
					    result = "Here's a clue! A word you haven't found on this level is '" + Game.instance.shallowNotificationWord.ToUpper() + "'!";
					    break;
				    case 1:
					    result = "Need a helping hand? The word '" + Game.instance.shallowNotificationWord.ToUpper() + "' may or may not be in your soup!";
					    break;
				    case 2:
					    result = "'" + Game.instance.shallowNotificationWord.ToUpper() + "' would be a soup-er word to find in your soup, wouldn't it?";
					    break;
				    case 3:
					    result = "\"" + Game.instance.shallowNotificationWord.ToUpper() + "\"";
					    break;
					case 4:
						result = "Gazing into your crystal ball may reveal the word: " + Game.instance.shallowNotificationWord.ToUpper() + "!";
						break;
				}
			}

			return result;
		}

		/// <summary>
		/// Returns empty once the lifetime awarded total reaches maxTotalHintsFromDeepNotification,
		/// which stops deep notifications from being scheduled.
		/// </summary>
		private string LocalNotificationDeepString()
		{
			string result = string.Empty;
			if (CryptoPlayerPrefs.GetInt("deepNotificationHintsAwarded") < maxTotalHintsFromDeepNotification)
				result = "Open now to claim " + hintsRewardedForDeepNotification + " free hints!";

			return result;
		}

		public void BlockInteraction()
		{
			CandyBase.BlockInteraction();
		}

		public void UnblockInteraction()
		{
			CandyBase.UnblockInteraction();
		}

		public override void TouchDownOnGUI()
		{
			base.TouchDownOnGUI ();
			Game.instance.ClearNoodleTouch();
		}

		public void Back()
		{
			// Back is ignored while interaction is blocked, so a second tap during a slide leaves
			// the scene stacks untouched.
			if (IsInteractionBlocked())
			{
				return;
			}

			if (soundEffectsOn)
			{
				// Plays only the first child AudioSource named "Back Button".
				AudioSource[] sources = GetComponentsInChildren<AudioSource>();
				foreach (AudioSource source in sources)
				{
					if (source.name.Equals("Back Button"))
					{
						source.Play();
						break;
					}
				}
			}

			// Both stacks must hold an entry; Stack.Pop on an empty stack throws
			// InvalidOperationException. The direction and scene stacks are popped together to
			// stay in step.
			CandySlideDirection currentDirection = previousRevealDirectionStack.Pop();
			// Reverses the saved reveal: Right and Left swap, Up becomes Down, and any other value
			// becomes Up.
			CandySlideDirection direction = currentDirection == CandySlideDirection.Right ? CandySlideDirection.Left : (currentDirection == CandySlideDirection.Left ? CandySlideDirection.Right : (currentDirection == CandySlideDirection.Up ? CandySlideDirection.Down : CandySlideDirection.Up));
			currentScene.SlideOut(direction);
			previousSceneStack.Pop().SlideIn(direction);
		}

		/// <summary>
		/// Parses _data as one level per non-empty line: pack, level, letters, theme, then any
		/// number of solutions. For example "2,5,ABC,Food,CAB,BAC" becomes pack 2, level 5, chars
		/// A/B/C, theme Food and solutions CAB and BAC.
		/// </summary>
		private void LoadGameData()
		{
			_packLevels = new Dictionary<int, Dictionary<int, Dictionary<string, object>>>();

			// Splitting on both \r and \n and dropping empty entries handles CRLF files and blank
			// lines; every remaining line counts toward _totalGameLevels.
			string[] lines = _data.Split(new char[] {'\r', '\n'},System.StringSplitOptions.RemoveEmptyEntries);
			_totalGameLevels = lines.Length;

			foreach (string line in lines)
			{
				// RemoveEmptyEntries collapses empty fields, so ",," shifts the later columns
				// left.
				string[] vars = line.Split(new char[] {','}, System.StringSplitOptions.RemoveEmptyEntries);

				Dictionary<string, object> dict = new Dictionary<string, object>();
				dict["pack"] = vars[0];
				int pack = int.Parse(vars[0]);
				dict["level"] = vars[1];
				int level = int.Parse(vars[1]);

				string allLetters = vars[2];
				// Each letter is kept as a one-character string.
				string[] chars = new string[allLetters.Length];
				for (int i = 0; i < allLetters.Length; ++i)
					chars[i] = string.Empty + allLetters.Substring(i, 1);

				dict["chars"] = chars;
				dict["theme"] = vars[3];

				string[] solutions = new string[vars.Length - 4];
				for (int i = 4; i < vars.Length; ++i)
					solutions[i - 4] = vars[i];

				dict["solutions"] = solutions;
				
				Dictionary<int, Dictionary<string, object>> packDict;
				// The lookup only creates a missing pack's dictionary; a repeated pack and level
				// line replaces the earlier entry but was still counted.
				if (!_packLevels.TryGetValue(pack, out packDict))
				{
					_packLevels[pack] = new Dictionary<int, Dictionary<string, object>>();
				}

				_packLevels[pack][level] = dict;
			}
		}

		private void LoadSavedGame()
		{
			musicOn = CryptoPlayerPrefs.GetInt("musicOn") == 1 ? true : false;
			AudioSource source = _background.GetComponent<AudioSource>();
			// Music is muted through the background source's volume, 0.75 when on and 0 when off,
			// rather than by stopping playback.
			if (musicOn)
				source.volume = 0.75f;
			else
				source.volume = 0;

			soundEffectsOn = CryptoPlayerPrefs.GetInt("soundEffectsOn") == 1 ? true : false;
			voiceEffectsOn = CryptoPlayerPrefs.GetInt("voiceEffectsOn") == 1 ? true : false;

			int currentPack = CryptoPlayerPrefs.GetInt("currentPack");
			int currentLevel = CryptoPlayerPrefs.GetInt("currentLevel");

			// A saved pack beyond levelTitles.Length falls back to the lastPack and lastLevel
			// pair.
			if (currentPack > levelTitles.Length)
			{
				currentPack = CryptoPlayerPrefs.GetInt("lastPack");
				currentLevel = CryptoPlayerPrefs.GetInt("lastLevel");
			}

			LevelSelect.instance.currentPack = currentPack;
			Game.instance.currentLevel = currentLevel;
			// These go through the property setters, so the hint pref is rewritten and the home
			// progress display is refreshed.
			hintCount = CryptoPlayerPrefs.GetInt("hintCount");
			hintsRewardedNeededToBeDisplayed = CryptoPlayerPrefs.GetInt("hintsRewardedNeededToBeDisplayed");
			totalSophistication = CryptoPlayerPrefs.GetInt("totalSophistication");
			gameCompletedBefore = CryptoPlayerPrefs.GetString("gameCompletedBefore").Equals("true") ? true : false;
			// The default "{}" from InitPrefs parses to an empty object.
			gameState = JSON.Parse(CryptoPlayerPrefs.GetString("gameState")) as JSONClass;
			CandyBase.DebugLog("LOADED GAME STATE: " + gameState.ToString());
		}

		/// <summary>
		/// Scales this object uniformly so the background sprite covers the screen, then sizes and
		/// places the boards, buttons, panels and instruction cards from the resulting world width
		/// and height.
		/// </summary>
		private void Resize()
		{
			SpriteRenderer renderer = _background.GetComponent<SpriteRenderer>();

			transform.localScale = new Vector3(1f, 1f, 1f);
			// Adjust background sprite to fill whole screen
			float imgX = renderer.sprite.bounds.size.x;	// 640 -> 7.5, 1080 -> 12.7099009
			float imgY = renderer.sprite.bounds.size.y;	// 960, 1136, 1776

			float worldScreenHeight = Camera.main.orthographicSize * 2.0f;
			float worldScreenWidth = Screen.width * (worldScreenHeight / Screen.height);

			Vector3 temp = new Vector3(1f, 1f, 1f);	// do not change this! (probably due to the camera)
			// With orthographic size 5 on a 1080x2160 screen, world height is 10 and width 5; a
			// 7.5x10 sprite is wider in aspect (0.75 > 0.5), so it fits the height at scale 1 and
			// overflows at the sides.
			if ((imgX / imgY) > ((float)Screen.width / (float)Screen.height))
			{
				temp.y = worldScreenHeight / imgY;
				temp.x = temp.y;
			}
			else
			{
				temp.x = worldScreenWidth / imgX;
				temp.y = temp.x;
			}

			transform.localScale = temp;

			var gameBlack = GameObject.Find("Game Blackboard");
			var gameObj = GameObject.Find("Game");
			SpriteRenderer gameBlackRenderer = gameBlack.GetComponent<SpriteRenderer>();
			imgX = gameBlackRenderer.sprite.bounds.size.x;
			temp = new Vector3(1f, 1f, 1f);
			// Divides by the root and Game scales so the blackboard's world width equals the
			// screen width; halfWidthOfGameBlack is therefore half the world screen width.
			temp.x = worldScreenWidth / (imgX * transform.localScale.x * gameObj.transform.localScale.x);
			gameBlack.transform.localScale = temp;
			float halfWidthOfGameBlack = imgX * temp.x * transform.localScale.x * gameObj.transform.localScale.x / 2;

			GameObject menuButton = GameObject.Find("Menu Button");
			// The menu and store buttons sit past the blackboard edges by 0.75 of half their
			// scaled sprite width, and the hint and stir buttons by a full half.
			float x = gameBlack.transform.position.x - halfWidthOfGameBlack - .75f * menuButton.GetComponent<UnityEngine.UI.Image>().sprite.bounds.size.x * transform.localScale.x / 2;
			menuButton.transform.position = new Vector3(x, menuButton.transform.position.y, menuButton.transform.position.z);
			float menuButtonX = x;

			GameObject storeButton = GameObject.Find("Store Button");
			x = gameBlack.transform.position.x + halfWidthOfGameBlack + .75f * storeButton.GetComponent<UnityEngine.UI.Image>().sprite.bounds.size.x * transform.localScale.x / 2;
			storeButton.transform.position = new Vector3(x, storeButton.transform.position.y, storeButton.transform.position.z);

			GameObject hintButton = GameObject.Find("Hint Button");
			x = gameBlack.transform.position.x - halfWidthOfGameBlack - hintButton.GetComponent<UnityEngine.UI.Image>().sprite.bounds.size.x * transform.localScale.x / 2;
			hintButton.transform.position = new Vector3(x, hintButton.transform.position.y, hintButton.transform.position.z);

			GameObject stirButton = GameObject.Find("Stir Button");
			x = gameBlack.transform.position.x + halfWidthOfGameBlack + stirButton.GetComponent<UnityEngine.UI.Image>().sprite.bounds.size.x * transform.localScale.x / 2;
			stirButton.transform.position = new Vector3(x, stirButton.transform.position.y, stirButton.transform.position.z);

			GameObject backButton = GameObject.Find("Back Button");
			// The back button takes the menu button's x.
			backButton.transform.position = new Vector3(menuButtonX, backButton.transform.position.y, backButton.transform.position.z);

			var homeBlack = GameObject.Find("Home Blackboard");
			RectTransform hbTransform = (RectTransform)homeBlack.transform;
			// Width is 98% of screen width in the board's local units; the same margin comes off
			// the height. With a world width of 5 and a scale of 0.01, the width is 490 of 500,
			// and a height of 1000 becomes 990.
			float homeWidth = (worldScreenWidth / hbTransform.localScale.x) * .98f;
			float homeHeight = worldScreenHeight / hbTransform.localScale.y - ((worldScreenWidth / hbTransform.localScale.x) - homeWidth);
			hbTransform.sizeDelta = new Vector2(homeWidth, homeHeight);

			GameObject settingsButton = GameObject.Find("Home Settings Button");
			// Places the settings button 1.1 world units right of the home board's left edge.
			var newPos = 1.1f - homeWidth * transform.localScale.x * hbTransform.localScale.x / 2;
			settingsButton.transform.position = new Vector3(newPos, settingsButton.transform.position.y, settingsButton.transform.position.z);

			var home = GameObject.Find("Home Version and Copyright");
			var year = DateTime.Now.Year;
			home.GetComponent<UnityEngine.UI.Text>().text = productName + " v" + versionString + " © " + year + " Telvanex, LLC";

			var packBlack = GameObject.Find("Pack Blackboard");
			RectTransform pbTransform = (RectTransform)packBlack.transform;
			// Read before the pack board is resized, so the factor is new width over old width.
			packCellScaleXFactor = homeWidth / pbTransform.rect.width;
			// The board height loses twice its vertical offset, in its local units, from the home
			// height.
			float newHeight = homeHeight - (Math.Abs(pbTransform.localPosition.y) / pbTransform.localScale.y) * 2;
			pbTransform.sizeDelta = new Vector2(homeWidth, newHeight);
			
			var packScroll = GameObject.Find("Pack Scroll View");
			((RectTransform)packScroll.transform).sizeDelta = new Vector2(homeWidth, newHeight - 60f);
			// Scroll views are 60 units shorter than their boards; the heights are stored before
			// DelayedStartup builds the cells.
			PackSelect.instance.scrollViewHeight = ((RectTransform)packScroll.transform).sizeDelta.y;

			var levelblack = GameObject.Find("Level Blackboard");
			RectTransform lbTransform = (RectTransform)levelblack.transform;
			lbTransform.sizeDelta = new Vector2(homeWidth, newHeight);
			
			var levelScroll = GameObject.Find("Level Scroll View");
			((RectTransform)levelScroll.transform).sizeDelta = new Vector2(homeWidth, newHeight - 60f);
			LevelSelect.instance.scrollViewHeight = ((RectTransform)levelScroll.transform).sizeDelta.y;

			// All four popups use 85% of the root scale.
			var panelScale = 0.85f * transform.localScale.x;

			var settingsPanel = GameObject.Find("Settings Panel");
			RectTransform spTransform = (RectTransform)settingsPanel.transform;
			spTransform.localScale = new Vector3(panelScale, panelScale, panelScale);

			var storePanel = GameObject.Find("Store Panel");
			RectTransform stTransform = (RectTransform)storePanel.transform;
			stTransform.localScale = new Vector3(panelScale, panelScale, panelScale);

			var freeHintsPanel = GameObject.Find("Free Hints Panel");
			RectTransform fhTransform = (RectTransform)freeHintsPanel.transform;
			fhTransform.localScale = new Vector3(panelScale, panelScale, panelScale);

			var menuPanel = GameObject.Find("Menu Panel");
			RectTransform mpTransform = (RectTransform)menuPanel.transform;
			mpTransform.localScale = new Vector3(panelScale, panelScale, panelScale);

			// Resize Instructions Window, using dimensions of image since baked in text seems to break on reposition
			var background = GameObject.Find("Instructions BG Image");
			RectTransform bgTransform = (RectTransform)background.transform;
			// The old sizes are kept so the close button can move by half of the growth on each
			// axis, which keeps a centre-anchored button at the same distance from its corner.
			float newWidth = worldScreenWidth / bgTransform.localScale.x;
			newHeight = worldScreenHeight / bgTransform.localScale.y;
			float oldWidth = bgTransform.sizeDelta.x;
			float oldHeight = bgTransform.sizeDelta.y;
			bgTransform.sizeDelta = new Vector2(newWidth, newHeight);

			var frame = GameObject.Find("Instructions Frame");
			RectTransform iTransform = (RectTransform)frame.transform;
			iTransform.sizeDelta = new Vector2(newWidth - 25, newHeight - 25);

			// Close button
			var closeButton = GameObject.Find("Instructions Close Button");
			RectTransform cbTransform = (RectTransform)closeButton.transform;

			var x2 = cbTransform.localPosition.x + (newWidth - oldWidth) / 2f;
			var y = cbTransform.localPosition.y + (newHeight - oldHeight) / 2f;
			cbTransform.localPosition = new Vector3(x2, y, cbTransform.localPosition.z);

			// Scroll Area
			var scrollView = GameObject.Find("Instructions Scroll View");
			RectTransform rt = (RectTransform)scrollView.transform;
			float scrollW = iTransform.sizeDelta.x - 14f;
			// Scroll height keeps its old proportion of the background height; width is the frame
			// width minus 14.
			float scrollH = newHeight * (rt.sizeDelta.y/oldHeight);
			rt.sizeDelta = new Vector2(scrollW, scrollH);

			int cardTotal = 4;
			var instructionsContent = GameObject.Find("Instructions Content");
			var instr = GameObject.Find("Instructions").GetComponent<Instructions>();
			instr.totalCards = cardTotal;
			RectTransform icTransform = (RectTransform)instructionsContent.transform;
			// Four cards sit side by side, each one scroll width wide, so card i is centred at (i
			// + 0.5) times scrollW.
			icTransform.sizeDelta = new Vector2(cardTotal * scrollW, icTransform.sizeDelta.y);

			var welcomeCard = GameObject.Find("Instructions Welcome Card");
			InstructionsTextResizing(welcomeCard, rt.sizeDelta);
			RectTransform wcTransform = (RectTransform)welcomeCard.transform;
			wcTransform.sizeDelta = rt.sizeDelta;
			wcTransform.localPosition = new Vector3(0.5f * scrollW, wcTransform.localPosition.y, wcTransform.localPosition.z);

			var swipeCard = GameObject.Find("Instructions Swipe Card");
			InstructionsTextResizing(swipeCard, rt.sizeDelta);
			RectTransform scTransform = (RectTransform)swipeCard.transform;
			scTransform.sizeDelta = rt.sizeDelta;
			scTransform.localPosition = new Vector3(1.5f * scrollW, scTransform.localPosition.y, scTransform.localPosition.z);

			var findCard = GameObject.Find("Instructions Find Card");
			InstructionsTextResizing(findCard, rt.sizeDelta);
			RectTransform fcTransform = (RectTransform)findCard.transform;
			fcTransform.sizeDelta = rt.sizeDelta;
			fcTransform.localPosition = new Vector3(2.5f * scrollW, fcTransform.localPosition.y, fcTransform.localPosition.z);

			var easyCard = GameObject.Find("Instructions Easy Card");
			InstructionsTextResizing(easyCard, rt.sizeDelta);
			RectTransform ecTransform = (RectTransform)easyCard.transform;
			ecTransform.sizeDelta = rt.sizeDelta;
			ecTransform.localPosition = new Vector3(3.5f * scrollW, ecTransform.localPosition.y, ecTransform.localPosition.z);

			//Below is reviews for Japanese version of app
			var reviewBoard = GameObject.Find("JP Review Board");
			RectTransform rbTransform = (RectTransform)reviewBoard.transform;
			float rbWidth = (worldScreenWidth / hbTransform.localScale.x) * .98f;
			// Uses the home board's 98% width rule and keeps the board's existing height.
			rbTransform.sizeDelta = new Vector2(rbWidth, rbTransform.sizeDelta.y);
		}
	}
}
