/*
 * Tests the settings panel, the store, the free-hint video offer and when ads show. Each test
 * drives a scripted Play session through clicks and waits, then checks the printed screen, the
 * text each step returns and values saved in CryptoPlayerPrefs. Two helpers write prefs directly
 * to set timestamps and playtime before the next action reads them. Two tests relaunch the session
 * to show that saved state carries over. AndroidInAppPurchaseManager.TestPurchasesPaid switches
 * store purchases from unpaid to paid.
 */
using System;
using Xunit;

namespace Tests {
	public class StoreTests {
		/// <summary>
		/// Stores the time as text from DateTime.ToString under the current culture and saves at
		/// once, ahead of the Play actions that read it.
		/// </summary>
		static void Write (string key, DateTime utc) {
			CryptoPlayerPrefs.SetString (key, utc.ToString ());
			CryptoPlayerPrefs.Save ();
		}

		/// <summary>Saves the minutes played, less the time this app has run since its launch, so the
		/// game counts just that many.</summary>
		static void PlayedMinutes (DateTime launched, int minutes) {
			// If the app launched 30 s ago, 121 minutes stores 7260 - 30 = 7230 s; the app's own
			// 30 s makes up the rest.
			CryptoPlayerPrefs.SetLong ("userCumulativeSecondsInApp", minutes * 60 - (long)(DateTime.UtcNow - launched).TotalSeconds);
			CryptoPlayerPrefs.Save ();
		}

		/// <summary>Plays packs 1 and 2 through, up to pack 3's intro; returns what that printed.</summary>
		static string PlayToPackThreeIntro (Play play) {
			// Joins both outputs, so callers can check that no ad line appeared anywhere along the
			// way.
			return play.Solve (1, 1, 10) + play.Do ("click \"Pack Complete Button\"");
		}

		[Fact]
		public void SettingsSwitchesSaveAtOnceMusicSetsTheVolumeAndFeedbackMailsProductVersionAndDevice () {
			Play play = new Play ().Onboarded ();
			play.Do ("click \"Menu Button\"", "click \"Menu Settings Button\"");
			Assert.Contains ("popup: Settings Panel", play.Screen);
			Assert.Contains ("Sound Effects Switch: on", play.Screen);
			Assert.Contains ("Music Switch: on", play.Screen);
			Assert.Contains ("Voice Switch: on", play.Screen);
			// Turning music off must also set the playing volume to 0, not only flip the switch
			// and the saved musicOn flag.
			play.Do ("click \"Music Switch\"", "click \"Voice Switch\"");
			Assert.Contains ("Music Switch: off", play.Screen);
			Assert.Contains ("at volume 0\n", play.Screen);
			Assert.Equal (0, CryptoPlayerPrefs.GetInt ("musicOn"));
			string mail = play.Do ("click \"Feedback Button\"");
			Assert.Contains ("open url: mailto:", mail);
			// Spaces in the subject are URL-encoded as %20.
			Assert.Contains ("subject=Feedback%20for%20Letter%20Soup%20v1.0%20(Stand-in%20Phone)", mail);

			// After a relaunch the music stays at volume 0 and the voice stays off, both read from
			// saved prefs, while sound effects keep their default.
			Play again = play.Relaunch ();
			Assert.Contains ("at volume 0\n", again.Screen);
			again.Do ("back", "click \"Home Settings Button\"");
			Assert.Contains ("Sound Effects Switch: on", again.Screen);
			Assert.Contains ("Music Switch: off", again.Screen);
			Assert.Contains ("Voice Switch: off", again.Screen);
			again.Do ("click \"Music Switch\"");
			Assert.Contains ("Music Switch: on", again.Screen);
			// Turning music back on restores volume 0.75, not the 0 it was left at.
			Assert.Contains ("at volume 0.75\n", again.Screen);
			Assert.Equal (1, CryptoPlayerPrefs.GetInt ("musicOn"));
		}

		[Fact]
		public void StoreShowsBillingPricesAndBuyingAddsThePacksHintsOnlyWhenPaid () {
			Play play = new Play ().Onboarded ();
			play.Do ("click \"Store Button\"");
			Assert.Contains ("popup: Store Panel", play.Screen);
			// Each pack's saving against buying its hints as 10-hint packs at $0.99, rounded: 45 at $2.99
			// is 32.9%, 125 at $5.99 51.6%, 200 at $7.99 59.6%, 550 at $19.99 63.3%.
			Assert.Contains ("Price Text: $0.99\nSubtext: Removes ads!\nHints Label: 45 Hints\nPrice Text: $2.99\nSubtext: 33% more FREE! Removes ads!\n"
				+ "Hints Label: 125 Hints\nPrice Text: $5.99\nSubtext: 52% more FREE! Removes ads!\n"
				+ "Hints Label: 200 Hints\nPrice Text: $7.99\nSubtext: 60% more FREE! Removes ads!\n"
				+ "Hints Label: 550 Hints\nPrice Text: $19.99\nSubtext: 63% more FREE! Removes ads!\n", play.Screen);
			// An unpaid purchase still closes the popup but adds nothing, so the count stays at
			// the starting 5.
			string unpaid = play.Do ("click \"45 Hints\"");
			Assert.Contains ("billing: purchase com.telvanex.apollo7.iap2 unpaid", unpaid);
			Assert.Contains ("popup: none", play.Screen);
			Assert.Contains ("Current Hint Count: +5\n", play.Screen);

			AndroidInAppPurchaseManager.TestPurchasesPaid = true;
			int hints = 5;
			int firstPurchases = 0;
			// The running total starts at 5, and each paid pack adds its own size.
			foreach (int pack in new[] { 10, 45, 125, 200, 550 }) {
				string bought = play.Do ("click \"Store Button\"", "click \"" + pack + " Hints\"");
				hints += pack;
				Assert.Contains (" paid", bought);
				Assert.Contains ("Current Hint Count: +" + hints + "\n", play.Screen);
				firstPurchases += bought.Contains ("event: Progress - First Purchase {Level=1}") ? 1 : 0;
			}
			// The first-purchase event must fire exactly once across all five purchases.
			Assert.Equal (1, firstPurchases);
			// Any paid purchase sets noAds.
			Assert.Equal (1, CryptoPlayerPrefs.GetInt ("noAds"));

			Play again = play.Relaunch ();
			Assert.Contains ("Current Hint Count: +" + hints + "\n", again.Screen);
			Assert.Equal (1, CryptoPlayerPrefs.GetInt ("noAds"));
		}

		[Fact]
		public void ClosingTheStoreOffersAVideoThatAddsOneHint () {
			Play play = new Play ().Onboarded ();
			// The 15 s wait covers the poll's first three 5 s rounds, so a video is ready when the
			// store closes.
			play.Do ("wait 15", "click \"Store Button\"", "click \"Store Close Button\"");
			Assert.Contains ("popup: Free Hints Panel", play.Screen);
			string watched = play.Do ("click \"Free Hint Button\"");
			Assert.Contains ("ad: rewarded video shown", watched);
			Assert.Contains ("event: Hints Rewarded - Video Watched", watched);
			Assert.Contains ("popup: none", play.Screen);
			// One rewarded hint: 5 + 1 = 6.
			Assert.Contains ("Current Hint Count: +6\n", play.Screen);
			Assert.Equal (6, CryptoPlayerPrefs.GetInt ("hintCount"));
		}

		[Fact]
		public void FreeHintsWaitForAReadyVideoSixHundredSecondsAndAdsOn () {
			Play play = new Play ().Onboarded ();
			// The ad poll (every 5 s) asks for the video on its third round: none is ready yet.
			play.Do ("click \"Store Button\"", "click \"Store Close Button\"");
			Assert.Contains ("popup: none", play.Screen);
			play.Do ("wait 15");
			// 590 s is still inside the 600 s gap, so no offer shows; 601 s is just past it.
			Write ("lastRewardedTimeStamp", DateTime.UtcNow.AddSeconds (-590));
			play.Do ("click \"Store Button\"", "click \"Store Close Button\"");
			Assert.Contains ("popup: none", play.Screen);
			Write ("lastRewardedTimeStamp", DateTime.UtcNow.AddSeconds (-601));
			play.Do ("click \"Store Button\"", "click \"Store Close Button\"");
			Assert.Contains ("popup: Free Hints Panel", play.Screen);
			play.Do ("click \"Free Hints Close Button\"");

			// Once a purchase is paid, ads are off, so closing the store brings no offer even
			// though the last reward is old enough.
			AndroidInAppPurchaseManager.TestPurchasesPaid = true;
			play.Do ("click \"Store Button\"", "click \"10 Hints\"", "click \"Free Hints Close Button\"");
			play.Do ("click \"Store Button\"", "click \"Store Close Button\"");
			Assert.Contains ("popup: none", play.Screen);
		}

		[Fact]
		public void AdsShowFromPackThreeAndTheInterstitialAtMostEveryFiveMinutes () {
			Play play = new Play ().Onboarded ();
			// 121 minutes is just past the two-hour mark, so playtime alone does not block ads.
			PlayedMinutes (DateTime.UtcNow, 121);
			// Packs 1 and 2 show no ads even with enough playtime.
			Assert.DoesNotContain ("ad: ", PlayToPackThreeIntro (play));
			string started = play.Do ("click \"Pack Intro Button\"");
			Assert.Contains ("ad: banner shown", started);
			Assert.Contains ("ad: interstitial shown", started);
			Assert.Contains ("Game Level Title: Mexican Café #1", play.Screen);
			DateTime shown;
			Assert.True (DateTime.TryParse (CryptoPlayerPrefs.GetString ("lastInterstitialTimeStamp"), out shown));
			// The interstitial's timestamp must be recent, since the five-minute gap is measured
			// from it.
			Assert.True (DateTime.UtcNow - shown < TimeSpan.FromMinutes (1));

			string next = play.Solve (3, 1, 1);
			Assert.Contains ("Game Level Title: Mexican Café #2", play.Screen);
			// The next level comes within five minutes of that interstitial, so none shows.
			Assert.DoesNotContain ("ad: interstitial", next);
		}

		[Fact]
		public void AdsNeedMoreThanTwoHoursPlayedAndAdsNotBoughtOff () {
			DateTime launched = DateTime.UtcNow;
			Play play = new Play ().Onboarded ();
			PlayToPackThreeIntro (play);
			// Exactly 120 minutes is not more than two hours, so no ad shows.
			PlayedMinutes (launched, 120);
			Assert.DoesNotContain ("ad: ", play.Do ("click \"Pack Intro Button\""));

			// Playtime now qualifies, so it is the paid purchase that keeps ads off on the next
			// level.
			PlayedMinutes (launched, 121);
			AndroidInAppPurchaseManager.TestPurchasesPaid = true;
			play.Do ("click \"Store Button\"", "click \"10 Hints\"", "click \"Free Hints Close Button\"");
			Assert.DoesNotContain ("ad: ", play.Solve (3, 1, 1));
			Assert.Contains ("Game Level Title: Mexican Café #2", play.Screen);
		}
	}
}
