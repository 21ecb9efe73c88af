/*
 * Checks what pause and resume do to sound, usage seconds and two scheduled notifications, when
 * the deep notification's hint reward is granted, and how gift coupons change hints and progress.
 * Pause prints a clue notification naming a word of level 1 and a deep one offering free hints,
 * storing both ids and the deep date; resume cancels both. Tests move the saved deep date with
 * SaveDeepDate to before or after now, then resume or relaunch to see whether the reward event
 * fires. Progress reads the saved pack, level, points and pending hints as one string.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests {
	public class PauseTests {
		/// <summary>
		/// Group 1 is the notification id and group 2 its delay in seconds. The text must name
		/// 'ACT'.
		/// </summary>
		static readonly Regex Clue = new Regex (@"notification #(\d+) in (\d+) s: Letter Soup \| [^\n]*'ACT'");
		/// <summary>
		/// Same groups as Clue, for the line that offers 3 free hints.
		/// </summary>
		static readonly Regex Deep = new Regex (@"notification #(\d+) in (\d+) s: Letter Soup \| Open now to claim 3 free hints!");

		static void SaveDeepDate (double seconds) {
			// UTC now plus the given seconds, negative for a date already passed. It is saved so a
			// relaunch reads it too.
			CryptoPlayerPrefs.SetString ("deepNotificationDate", DateTime.UtcNow.AddSeconds (seconds).ToString ());
			CryptoPlayerPrefs.Save ();
		}

		static string Progress () {
			// Reads as pack,level points N bonus M, for example 1,2 points 1 bonus 0 after level 1
			// is solved.
			return CryptoPlayerPrefs.GetInt ("currentPack") + "," + CryptoPlayerPrefs.GetInt ("currentLevel") + " points " + CryptoPlayerPrefs.GetInt ("totalSophistication") + " bonus " + CryptoPlayerPrefs.GetInt ("hintsRewardedNeededToBeDisplayed");
		}

		/// <summary>Seconds until the clue as UpdateNotifications times it at that local time: 3-4 h from
		/// 16:00, 23-25 h from 19:00, else 19:00-20:00 today.</summary>
		static bool InClueWindow (int seconds, DateTime now) {
			// At 17:30 the window starts at 3 h, 10800 s; at 14:20 it starts at 5*3600-20*60 =
			// 16800 s, which is 19:00 today; from 19:00 on it starts at 23 h.
			int from = now.Hour >= 19 ? 23 * 3600 : (now.Hour >= 16 ? 3 * 3600 : (19 - now.Hour) * 3600 - now.Minute * 60);
			// The window is two hours wide when counted from 19:00 on, and one hour otherwise.
			return seconds >= from && seconds < from + (now.Hour >= 19 ? 7200 : 3600);
		}

		[Fact]
		public void PauseMutesSavesTimeAndSchedulesTheClueAndDeepNotificationsWhichResumeCancels () {
			Play play = new Play ().Onboarded ();
			play.Do ("swipe CAT");
			Assert.False (CryptoPlayerPrefs.HasKey ("userCumulativeSecondsInApp"));
			string paused = play.Do ("pause");
			Assert.Contains ("playing at volume 0\n", play.Screen);
			Assert.True (CryptoPlayerPrefs.HasKey ("userCumulativeSecondsInApp"));
			// Both notifications must appear in the pause output; the message prints that output
			// if they don't.
			Match clue = Clue.Match (paused), deep = Deep.Match (paused);
			Assert.True (clue.Success && deep.Success, paused);
			Assert.Equal (clue.Groups [1].Value, CryptoPlayerPrefs.GetInt ("shallowNotificationID").ToString ());
			Assert.Equal (deep.Groups [1].Value, CryptoPlayerPrefs.GetInt ("deepNotificationID").ToString ());
			// Seconds left until the saved deep date must lie within ten seconds under the printed
			// delay, allowing for time passed since the pause.
			double due = (DateTime.Parse (CryptoPlayerPrefs.GetString ("deepNotificationDate")) - DateTime.UtcNow).TotalSeconds;
			Assert.InRange (due, int.Parse (deep.Groups [2].Value) - 10, int.Parse (deep.Groups [2].Value));

			string resumed = play.Do ("resume");
			// Resume cancels each notification by the id it was printed with, and resets the deep
			// id to -1.
			Assert.Contains ("notification #" + clue.Groups [1].Value + " cancelled", resumed);
			Assert.Contains ("notification #" + deep.Groups [1].Value + " cancelled", resumed);
			Assert.Contains ("playing at volume 0.75", play.Screen);
			Assert.Equal (-1, CryptoPlayerPrefs.GetInt ("deepNotificationID"));
		}

		[Fact]
		public void TheClueFollowsTheLocalHourTheDeepOneComesAboutTwoDaysLaterUntilTheMaximumIsAwarded () {
			Play play = new Play ().Onboarded ();
			DateTime before = DateTime.Now;
			string paused = play.Do ("pause");
			DateTime after = DateTime.Now;
			int clue = int.Parse (Clue.Match (paused).Groups [2].Value);
			// Local time is read before and after the pause, so a pause across an hour boundary
			// still passes.
			Assert.True (InClueWindow (clue, before) || InClueWindow (clue, after), clue + " s at " + before);
			// 169200 s is 47 h, and the deep delay falls in the two hours from there.
			Assert.InRange (int.Parse (Deep.Match (paused).Groups [2].Value), 169200, 169200 + 7199);

			play.Do ("resume");
			// With 9 hints already awarded by the deep notification, pause schedules only the clue
			// and leaves the deep date empty.
			CryptoPlayerPrefs.SetInt ("deepNotificationHintsAwarded", 9);
			paused = play.Do ("pause");
			Assert.Matches (Clue, paused);
			Assert.DoesNotMatch ("free hints", paused);
			Assert.Equal ("", CryptoPlayerPrefs.GetString ("deepNotificationDate"));
		}

		[Fact]
		public void ResumingAfterTheDeepDateRewardsTheHintsShownAtTheNextLevelStart () {
			Play play = new Play ().Onboarded ();
			play.Do ("pause");
			// A date a minute past, so resume grants the reward.
			SaveDeepDate (-60);
			Assert.Contains ("event: Hints Rewarded - Deep Local Notification", play.Do ("resume"));
			Assert.Equal (3, CryptoPlayerPrefs.GetInt ("deepNotificationHintsAwarded"));
			// The 3 hints are held as pending. At level 2 the count is 5 + 1 for keyword CAT + 3 =
			// 9, and the pending count drops to 0.
			Assert.Contains ("Current Hint Count: +5", play.Screen);

			play.Do ("swipe CAT", "swipe ACT", "wait 5");
			Assert.Contains ("American Café #2", play.Screen);
			Assert.Contains ("Current Hint Count: +9", play.Screen);
			Assert.Equal (0, CryptoPlayerPrefs.GetInt ("hintsRewardedNeededToBeDisplayed"));
		}

		[Fact]
		public void TheDeepRewardIsGrantedOnceAtLaunchOnTopOfPendingHintsAndNotBeforeItsDate () {
			Play play = new Play ().Onboarded ();
			play.Do ("pause");
			// A date an hour ahead, so resume grants nothing.
			SaveDeepDate (3600);
			Assert.DoesNotContain ("Deep Local Notification", play.Do ("resume"));
			Assert.Equal (0, CryptoPlayerPrefs.GetInt ("deepNotificationHintsAwarded"));

			CryptoPlayerPrefs.SetInt ("hintsRewardedNeededToBeDisplayed", 2); // still pending from before
			// At launch with the date passed: 5 + 2 pending + 3 rewarded = 10.
			SaveDeepDate (-60);
			Play again = play.Relaunch ();
			Assert.Contains ("event: Hints Rewarded - Deep Local Notification", again.Printed);
			Assert.Contains ("Current Hint Count: +10", again.Screen);
			Assert.Equal (3, CryptoPlayerPrefs.GetInt ("deepNotificationHintsAwarded"));

			// A third launch grants nothing more, and the awarded count stays 3.
			Play third = again.Relaunch ();
			Assert.DoesNotContain ("Deep Local Notification", third.Printed);
			Assert.Contains ("Current Hint Count: +10", third.Screen);
			Assert.Equal (3, CryptoPlayerPrefs.GetInt ("deepNotificationHintsAwarded"));
		}

		[Fact]
		public void GiftCouponsGiveHintsWithoutAdsOrRestoreProgressAfterARelaunch () {
			Play play = new Play ().Onboarded ();
			// The hints coupon adds 5 (5 to 10) and sets noAds, while an unknown coupon kind
			// prints an error and leaves hints at 10.
			Assert.Contains ("message: Success | Your gift coupon has been redeemed for 5 free hints!", play.Do ("redeem 5 a7android-hints", "answer yes"));
			Assert.Contains ("Current Hint Count: +10", play.Screen);
			Assert.Equal (1, CryptoPlayerPrefs.GetInt ("noAds"));
			Assert.Contains ("message: Error", play.Do ("redeem 5 a7android-gems", "answer yes"));
			Assert.Contains ("Current Hint Count: +10", play.Screen);

			// The progress coupon at 12 saves pack 3 level 2, 12 points and 6 pending hints.
			// Answering yes ends the session, and the relaunch shows 10 + 6 = 16.
			Assert.Contains ("message: Success | Your progress has been restored! Please re-launch the app.", play.Do ("redeem 12 a7android-progress"));
			Assert.Equal ("3,2 points 12 bonus 6", Progress ());
			play.Do ("answer yes");
			Assert.True (play.ended);
			Play again = play.Relaunch ();
			Assert.Contains ("Mexican Café #2", again.Screen);
			Assert.Contains ("Current Hint Count: +16", again.Screen);
		}

		[Fact]
		public void TheProgressCouponCountsOnlyTheLevelsPassedAndIgnoresAmountsAtTheCurrentLevelOrPastTheLast () {
			Play play = new Play ().Onboarded ();
			play.Do ("swipe CAT", "swipe ACT", "wait 5");
			Assert.Equal ("1,2 points 1 bonus 0", Progress ());
			// Amounts 1 and 2 are not past the current overall level 2, and 18 is past all 17
			// levels. Each is ignored without a message.
			foreach (string amount in new[] { "1", "2", "18" }) {
				Assert.DoesNotContain ("message:", play.Do ("redeem " + amount + " a7android-progress"));
				Assert.Equal ("1,2 points 1 bonus 0", Progress ());
			}
			// 5 is the fifth level overall, pack 2 level 2 (pack 1 has 3), with 4 points and 3
			// pending hints.
			Assert.Contains ("Please re-launch", play.Do ("redeem 5 a7android-progress"));
			Assert.Equal ("2,2 points 4 bonus 3", Progress ());
		}
	}
}
