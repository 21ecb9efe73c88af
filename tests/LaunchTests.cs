/*
 * Drives the host session through Play and checks what a first launch writes to CryptoPlayerPrefs
 * and what a relaunch on the same prefs file brings back. That covers the onboarding step, pack
 * and level, hints, sound switches, and each level's saved state. Each test starts a Play on a new
 * prefs file and acts through commands. It then quits and calls Relaunch, so a new session reads
 * that file. Assertions read the last printed screen or the prefs directly, where gameState is
 * JSON with one entry per level keyed like pack1level1.
 */
using System;
using System.Linq;
using Xunit;

namespace Tests {
	public class LaunchTests {
		/// <summary>
		/// Picks the first line of the last screen that starts with the name plus a colon and a
		/// space, trimmed. First throws when no such line exists, which fails the test.
		/// </summary>
		static string Line (Play play, string name) {
			return play.Screen.Split ('\n').First (l => l.StartsWith (name + ": ")).Trim ();
		}

		/// <summary>
		/// Parses the gameState string and indexes it by a level key such as pack1level1. Tests
		/// compare the result with null to see that a level has no saved entry.
		/// </summary>
		static SimpleJSON_Candy.JSONNode SavedLevel (string level) {
			return SimpleJSON_Candy.JSON.Parse (CryptoPlayerPrefs.GetString ("gameState")) [level];
		}

		[Fact]
		public void FirstRunShowsTheOnboardingOverLevelOneAndWritesTheDefaults () {
			Play play = new Play ();
			Assert.StartsWith ("--- Main | screen: Game | popup: JP Onboard", play.Screen);
			Assert.Contains ("Onboard Step 1: ", play.Screen);
			Assert.Contains ("Game Level Title: American Café #1", play.Screen);
			Assert.Contains ("Current Hint Count: +5", play.Screen);
			// The starred slot is the keyword, and both of level 1's words are still hidden.
			Assert.Contains ("bowl: T C A\nwords: ___*, ___", play.Screen);
			Assert.Contains ("background: a7_bg1 | music: a7_msc0 playing at volume 0.75", play.Screen);

			Assert.Equal ("false", CryptoPlayerPrefs.GetString ("firstRun"));
			Assert.Equal (5, CryptoPlayerPrefs.GetInt ("hintCount"));
			Assert.Equal (1, CryptoPlayerPrefs.GetInt ("onBoardStep"));
			Assert.Equal (1, CryptoPlayerPrefs.GetInt ("musicOn"));
			// The stored definition starts with the bowl's letters TCA, the same order the bowl
			// line shows.
			Assert.Equal ("TCA,CAT,CAT,ACT,", (string)SavedLevel ("pack1level1") ["levelDefinition"]);
		}

		[Fact]
		public void FirstRunDefaultsAreWrittenOnceNotOnARelaunch () {
			Play play = new Play ();
			// A minute in the past, so a relaunch that rewrote first-run defaults would replace
			// these values and fail the equality checks below.
			string watched = DateTime.UtcNow.AddMinutes (-1).ToString ();
			CryptoPlayerPrefs.SetString ("lastRewardedTimeStamp", watched);
			CryptoPlayerPrefs.SetString ("lastInterstitialTimeStamp", watched);
			// Saved before quitting, so the values reach the prefs file the relaunched session
			// reads.
			CryptoPlayerPrefs.Save ();
			play.Do ("quit");

			play.Relaunch ();
			Assert.Equal (watched, CryptoPlayerPrefs.GetString ("lastRewardedTimeStamp"));
			Assert.Equal (watched, CryptoPlayerPrefs.GetString ("lastInterstitialTimeStamp"));
		}

		[Fact]
		public void OnboardingGoesThroughThreeStepsThenClosesForGood () {
			Play play = new Play ();
			play.Do ("click \"JP Onboard\"");
			Assert.Contains ("Onboard Step 2: ", play.Screen);
			play.Do ("click \"JP Onboard\"");
			Assert.Contains ("Onboard Step 3: ", play.Screen);
			// Step 3 starts the level: its clue word is what the away notification names.
			Assert.Contains ("'ACT'", play.Do ("pause", "resume"));
			play.Do ("click \"JP Onboard\"");
			Assert.Contains ("popup: none", play.Screen);
			Assert.DoesNotContain ("Onboard Step", play.Screen);
			// -1 marks the onboarding as finished, and the relaunch below reads it and opens no
			// popup.
			Assert.Equal (-1, CryptoPlayerPrefs.GetInt ("onBoardStep"));
			play.Do ("quit");

			Play again = play.Relaunch ();
			Assert.Contains ("popup: none", again.Screen);
			Assert.DoesNotContain ("Onboard Step", again.Screen);
		}

		[Fact]
		public void QuittingDuringStepTwoShowsTheOnboardingFromStepOneAgain () {
			Play play = new Play ();
			play.Do ("click \"JP Onboard\"", "quit");
			// Step 2 is what gets saved, yet the relaunch shows step 1, so an unfinished
			// onboarding starts over.
			Assert.Equal (2, CryptoPlayerPrefs.GetInt ("onBoardStep"));

			Play again = play.Relaunch ();
			Assert.Contains ("popup: JP Onboard", again.Screen);
			Assert.Contains ("Onboard Step 1: ", again.Screen);
			again.Do ("click \"JP Onboard\"");
			Assert.Contains ("Onboard Step 2: ", again.Screen);
		}

		[Fact]
		public void RelaunchRestoresPackLevelHintsPointsSoundAndSolvedWords () {
			// Three levels from pack 1 level 1 cover the whole pack, and the next two clicks pass
			// the pack boards into pack 2.
			Play play = new Play ().Onboarded ();
			play.Solve (1, 1, 3);
			play.Do ("click \"Pack Complete Button\"", "click \"Pack Intro Button\"", "swipe SOUP", "click \"Menu Button\"", "click \"Menu Settings Button\"",
				"click \"Music Switch\"", "click \"Sound Effects Switch\"", "click \"Settings Close Button\"");
			// The whole screen is kept so the relaunch must print it identically: the second
			// pack's title, solved SOUP, music at volume 0 and the second background.
			string before = play.Screen;
			Assert.Contains ("Game Level Title: Italian Café #1", before);
			Assert.Contains ("words: SOUP", before);
			Assert.Contains ("background: a7_bg2 | music: a7_msc3 playing at volume 0\n", before);
			play.Do ("quit");

			Play again = play.Relaunch ();
			Assert.Equal (before, again.Screen);
			again.Do ("click \"Menu Button\"", "click \"Menu Settings Button\"");
			// Voice stays on because only the music and sound switches were clicked.
			Assert.Contains ("Sound Effects Switch: off\n", again.Screen);
			Assert.Contains ("Music Switch: off\n", again.Screen);
			Assert.Contains ("Voice Switch: on\n", again.Screen);
			again.Do ("click \"Settings Close Button\"", "click \"Menu Button\"", "click \"Menu Home Button\"");
			// Three points after the three levels of pack 1, one per level.
			Assert.Contains ("Home Sophistication Total: 3\n", again.Screen);
		}

		[Fact]
		public void ASavedPackPastTheTitlesFallsBackToTheLastPackAndLevel () {
			// Pack 3 level 7 is the last level of the last pack in Play's word table.
			Play play = Play.At (3, 7);
			play.Solve (3, 7, 1);
			// Answering no to the dialog after the final pack's board leaves the game on Home.
			play.Do ("click \"Pack Complete Button\"", "answer no");
			Assert.Contains ("screen: Home", play.Screen);
			// The whole game done: play pack 3's first level again.
			play.Do ("click \"Home Play Button\"", "click \"Pack Cell(Clone)\" 3", "click \"Letter Soup Cafe Logo\"", "click \"Level Cell(Clone)\" 1");
			play.Solve (3, 1, 1);
			play.Do ("quit");
			// After the replay the saved pack is 4, one past the three packs that have titles.
			Assert.Equal (4, CryptoPlayerPrefs.GetInt ("currentPack"));

			Play again = play.Relaunch ();
			// With pack 4 saved, the relaunch shows pack 3's title, bowl, background and music at
			// #2, the level after the replayed one.
			Assert.Contains ("Game Level Title: Mexican Café #2", again.Screen);
			Assert.Contains ("bowl: N L P A", again.Screen);
			Assert.Contains ("background: a7_bg3 | music: a7_msc4 playing", again.Screen);
		}

		[Fact]
		public void SolvedWordHintAndStirredOrderComeBackWhenTheLevelIsSetUpAgain () {
			Play play = new Play ().Onboarded ();
			play.Do ("swipe CAT", "click \"Hint Button\"", "click \"Stir Button\"");
			string bowl = Line (play, "bowl");
			// Stirring changed the order, and this line is kept to compare after the level is set
			// up again.
			Assert.NotEqual ("bowl: T C A", bowl);
			// The hint revealed the first letter of ACT, and CAT shows solved with its star.
			Assert.Contains ("words: CAT*, A__", play.Screen);

			// Left and chosen again in the same run, then after a relaunch.
			play.Do ("click \"Menu Button\"", "click \"Menu Home Button\"", "click \"Home Play Button\"",
				"click \"Pack Cell(Clone)\" 1", "click \"Level Cell(Clone)\" 1");
			// Re-entering in the same run brings back the stirred order, not the level's default T
			// C A.
			Assert.Equal (bowl, Line (play, "bowl"));
			Assert.Contains ("words: CAT*, A__", play.Screen);
			play.Do ("quit");

			Play again = play.Relaunch ();
			Assert.Equal (bowl, Line (again, "bowl"));
			Assert.Contains ("words: CAT*, A__", again.Screen);
			// 5 hints at start, plus 1 for the keyword CAT, minus 1 spent on the hint, gives 5.
			Assert.Contains ("Current Hint Count: +5", again.Screen);
		}

		[Fact]
		public void AFinishedLevelHasNoSavedStateAndIsSetUpFresh () {
			Play play = new Play ().Onboarded ();
			// Solving both words and waiting 3 seconds moves to level 2 and drops level 1's saved
			// entry, so the earlier stir is forgotten.
			play.Do ("click \"Stir Button\"", "swipe CAT", "swipe ACT", "wait 3");
			Assert.Contains ("Game Level Title: American Café #2", play.Screen);
			Assert.True (SavedLevel ("pack1level1") == null);

			play.Do ("click \"Menu Button\"", "click \"Menu Home Button\"", "click \"Home Play Button\"",
				"click \"Pack Cell(Clone)\" 1", "click \"Level Cell(Clone)\" 1");
			Assert.Contains ("Game Level Title: American Café #1", play.Screen);
			// The level is set up fresh, with the default bowl order and both words hidden.
			Assert.Contains ("bowl: T C A\nwords: ___*, ___", play.Screen);
		}
	}
}
