/*
 * Drives the game through a scripted Play session of swipes, clicks, waits, answers, quits and
 * relaunches, reads back a text rendering of the screen, and checks what finishing a level or a
 * pack shows and saves to CryptoPlayerPrefs. The cases cover the level summary with points and
 * promotion counts, skipping the summary by touch, and replays of earlier levels and packs that
 * keep progress. They also cover the pack board with the next pack's intro, completing the last
 * pack, and the review prompt's ratings and due time. ReviewDue and HoursToReview write and read
 * that due time as a UTC time string measured in hours from now.
 */
using System;
using Xunit;

namespace Tests {
	public class FinishTests {
		/// <summary>
		/// The time is written with the culture's default DateTime format, which DateTime.Parse in
		/// HoursToReview reads back. Negative hours make the prompt already due, and Save persists
		/// the value so a following Relaunch sees it.
		/// </summary>
		static void ReviewDue (int hours) {
			CryptoPlayerPrefs.SetString ("reviewRopeTimeThreshold", DateTime.UtcNow.AddHours (hours).ToString ());
			CryptoPlayerPrefs.Save ();
		}

		/// <summary>
		/// A due time a day ahead reads close to 24, so the tests accept 23.9 to 24.1 to allow for
		/// the time the run itself takes.
		/// </summary>
		static double HoursToReview () {
			return (DateTime.Parse (CryptoPlayerPrefs.GetString ("reviewRopeTimeThreshold")) - DateTime.UtcNow).TotalHours;
		}

		[Fact]
		public void LastWordShowsTheSummaryWithPointsThenTheNextLevel () {
			Play play = new Play ().Onboarded ();
			play.Do ("swipe CAT", "swipe ACT");
			Assert.Contains ("Experience Points: 1pt\n", play.Screen);
			Assert.Contains ("Title Name: Dishwasher", play.Screen);
			Assert.DoesNotContain ("Announcement Label", play.Screen);
			Assert.Equal (1, CryptoPlayerPrefs.GetInt ("totalSophistication"));
			play.Do ("wait 2");
			Assert.Contains ("Game Level Title: American Café #2", play.Screen);
			Assert.Contains ("bowl: A E T", play.Screen);
			Assert.Equal (2, CryptoPlayerPrefs.GetInt ("currentLevel"));

			// The 14th level's summary counts it, one level short of the title that the 15th's shows, as Home then does.
			play = Play.At (3, 4);
			Assert.Contains ("Announcement Label: Promotion in 1 Level\n", play.Solve (3, 4, 1));
			string promoted = play.Solve (3, 5, 1);
			Assert.Contains ("Title Label: New Title:\nTitle Name: Busser\n", promoted);
			Assert.DoesNotContain ("Announcement Label", promoted);
			play.Do ("click \"Menu Button\"", "click \"Menu Home Button\"");
			Assert.Contains ("Home Position Text: Busser", play.Screen);
		}

		[Fact]
		public void TouchDuringTheSummarySkipsToTheNextLevelSavingThePointsOnce () {
			Play play = new Play ().Onboarded ();
			play.Do ("swipe CAT", "swipe ACT");
			Assert.Contains ("Experience Points", play.Screen);
			// A touch during the summary skips straight to level 2. The wait and the swipe that
			// follow check that the skipped summary neither advances the level again nor saves its
			// point a second time.
			play.Do ("swipe C");
			Assert.Contains ("Game Level Title: American Café #2", play.Screen);
			play.Do ("wait 3", "swipe TEA");
			Assert.Contains ("Game Level Title: American Café #2", play.Screen);
			Assert.Contains ("words: TEA, ___, ___", play.Screen);
			Assert.Equal (2, CryptoPlayerPrefs.GetInt ("currentLevel"));
			Assert.Equal (1, CryptoPlayerPrefs.GetInt ("totalSophistication"));
		}

		[Fact]
		public void ReplayingAnEarlierLevelShowsNoPointsAndKeepsProgress () {
			Play play = Play.At (1, 3);
			// Goes back to pack one's level list and reopens level 1, which is below the saved
			// level 3.
			play.Do (Play.ToPackOne);
			play.Do ("click \"Level Cell(Clone)\" 1");
			Assert.Contains ("Game Level Title: American Café #1", play.Screen);
			string summary = play.Do ("swipe CAT", "swipe ACT");
			Assert.DoesNotContain ("Experience Points", summary);
			Assert.Contains ("Current Hint Count: +5", play.Screen);
			play.Do ("wait 2");
			Assert.Contains ("Game Level Title: American Café #2", play.Screen);
			Assert.Equal (3, CryptoPlayerPrefs.GetInt ("currentLevel"));
			// A replay earns no points, and currentLevel stays at 3 instead of moving to the level
			// after the replayed one.
			Assert.Equal (0, CryptoPlayerPrefs.GetInt ("totalSophistication"));
		}

		[Fact]
		public void FinishingAPackShowsItsBoardThenTheNextPacksIntroThenItsFirstLevel () {
			Play play = Play.At (1, 3);
			play.Solve (1, 3, 1);
			Assert.Contains ("Completed Title: American Café", play.Screen);
			Assert.Contains ("Completed Bonus: Bonus Hints!", play.Screen);
			Assert.Contains ("Current Hint Count: +6", play.Screen);
			// The pack's bonus hints wait in a queue of 3 until the next pack's first level. There
			// the count goes from +6 to +9 and the queue empties.
			Assert.Equal (3, CryptoPlayerPrefs.GetInt ("hintsRewardedNeededToBeDisplayed"));
			Assert.Equal ("2,1", CryptoPlayerPrefs.GetInt ("currentPack") + "," + CryptoPlayerPrefs.GetInt ("currentLevel"));
			play.Do ("click \"Pack Complete Button\"");
			Assert.Contains ("Language Welcome: Benvenuto", play.Screen);
			Assert.Contains ("Intro Cafe Title: Italian Café", play.Screen);
			play.Do ("click \"Pack Intro Button\"");
			Assert.Contains ("Game Level Title: Italian Café #1", play.Screen);
			Assert.Contains ("bowl: P U O S", play.Screen);
			Assert.Contains ("background: a7_bg2 | music: a7_msc3 playing", play.Screen);
			Assert.Contains ("Current Hint Count: +9", play.Screen);
			Assert.Equal (0, CryptoPlayerPrefs.GetInt ("hintsRewardedNeededToBeDisplayed"));
			Assert.Equal (2, CryptoPlayerPrefs.GetInt ("currentPack"));
			Assert.Equal (1, CryptoPlayerPrefs.GetInt ("currentLevel"));
			// The review prompt is due a day after the first pack is completed, not now.
			Assert.Contains ("popup: none", play.Screen);
			Assert.InRange (HoursToReview (), 23.9, 24.1);

			// Quitting at the board keeps the finished pack.
			play = Play.At (1, 3);
			play.Solve (1, 3, 1);
			play.Do ("quit");
			// Relaunch starts from the saved prefs, so reaching Italian Café #1 with +9 hints
			// shows that the finished pack and its bonus were saved before the quit.
			play = play.Relaunch ();
			Assert.Contains ("Game Level Title: Italian Café #1", play.Screen);
			Assert.Contains ("Current Hint Count: +9", play.Screen);
			Assert.Equal (1, CryptoPlayerPrefs.GetInt ("totalSophistication"));
		}

		[Fact]
		public void ReplayingAnEarlierPacksLastLevelQueuesNoHintsAndKeepsProgress () {
			Play play = Play.At (2, 2);
			play.Do (Play.ToPackOne);
			play.Do ("click \"Level Cell(Clone)\" 3");
			string summary = play.Solve (1, 3, 1);
			Assert.DoesNotContain ("Experience Points", summary);
			Assert.Contains ("Completed Title: American Café", play.Screen);
			Assert.DoesNotContain ("Completed Bonus", play.Screen);
			play.Do ("click \"Pack Complete Button\"", "click \"Pack Intro Button\"");
			Assert.Contains ("Game Level Title: Italian Café #1", play.Screen);
			Assert.Contains ("Current Hint Count: +5", play.Screen);
			Assert.Equal (2, CryptoPlayerPrefs.GetInt ("currentPack"));
			Assert.Equal (2, CryptoPlayerPrefs.GetInt ("currentLevel"));
			Assert.Equal (0, CryptoPlayerPrefs.GetInt ("totalSophistication"));
			// Replaying a finished pack sets no review due time either.
			Assert.False (CryptoPlayerPrefs.HasKey ("reviewRopeTimeThreshold"));
		}

		[Fact]
		public void FinishingTheLastPackCompletesTheGameAndOffersFeedbackThenHome () {
			Play play = Play.At (3, 7);
			Assert.Contains ("Announcement Label: Promotion in 11 Levels", play.Solve (3, 7, 1));
			Assert.Contains ("Completed Title: Mexican Café", play.Screen);
			// Dismissing the last pack's board asks for feedback, and gameCompletedBefore is saved
			// as the string "true".
			string asked = play.Do ("click \"Pack Complete Button\"");
			Assert.Contains ("dialog: Congratulations | Wow! You have beaten the entire game", asked);
			Assert.Contains ("[Send Email/No, thanks]", asked);
			Assert.Equal ("true", CryptoPlayerPrefs.GetString ("gameCompletedBefore"));
			Assert.Contains ("open url: mailto:", play.Do ("answer yes"));
			Assert.Contains ("screen: Home | popup: none", play.Screen);

			// Replaying, with a last-ad time that does not read as a date, leaves the level playable.
			CryptoPlayerPrefs.SetString ("lastInterstitialTimeStamp", "never");
			play.Do ("click \"Home Play Button\"", "click \"Pack Cell(Clone)\"", "click \"Level Cell(Clone)\" 1", "swipe CAT");
			Assert.Contains ("words: CAT*", play.Screen);
		}

		[Fact]
		public void HighRatingAsksForAStoreRatingAndTheReturningPromptTakesStarsAgain () {
			Play play = new Play ().Onboarded ();
			CryptoPlayerPrefs.SetInt ("currentPack", 2);
			ReviewDue (-1);
			play = play.Relaunch ();
			Assert.Contains ("popup: JP Review", play.Screen);
			Assert.Contains ("dialog: Thank you | Thanks! We think you're awesome too!", play.Do ("click \"Star 5\""));
			// Declining after five stars moves the prompt a day ahead instead of turning it off,
			// so it returns after a level once it is due again.
			play.Do ("answer no");
			Assert.InRange (HoursToReview (), 23.9, 24.1);
			ReviewDue (-1);
			Assert.Contains ("Announcement Label: Next Café in 6 Levels", play.Solve (2, 1, 1));
			Assert.Contains ("popup: JP Review", play.Screen);
			play.Do ("click \"Star 4\"");
			// Accepting after four stars opens the store page and clears reviewRopeShouldShow, so
			// no prompt follows on relaunch.
			Assert.Contains ("open url: market://details?id=com.telvanex.apollo7", play.Do ("answer yes"));
			Assert.Equal (0, CryptoPlayerPrefs.GetInt ("reviewRopeShouldShow"));
			Assert.Contains ("popup: none", play.Relaunch ().Screen);
		}

		[Fact]
		public void ReviewPromptWaitsForItsThresholdAndALowRatingOffersFeedbackOnce () {
			Play play = new Play ().Onboarded ();
			// A due time an hour ahead keeps the prompt hidden at launch, and one an hour past
			// shows it.
			ReviewDue (1);
			play = play.Relaunch ();
			Assert.Contains ("popup: none", play.Screen);
			ReviewDue (-1);
			play = play.Relaunch ();
			Assert.Contains ("popup: JP Review", play.Screen);
			// Three stars offers email feedback instead of the store. Once it has been answered,
			// the prompt stays off even after relaunch.
			Assert.Contains ("[Send Email/Not now]", play.Do ("click \"Star 3\""));
			Assert.Contains ("open url: mailto:", play.Do ("answer yes"));
			Assert.Equal (0, CryptoPlayerPrefs.GetInt ("reviewRopeShouldShow"));
			Assert.Contains ("popup: none", play.Relaunch ().Screen);
		}
	}
}
