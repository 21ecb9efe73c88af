/*
 * Checks how the session moves between Home, the pack and level lists, the game, the menu, the
 * instructions and the popups. It also checks which list entries open for the saved pack and
 * level, and what the back key and Back Button do at each point. Most tests start onboarded and
 * set the saved progress by playing levels with swipes or Play.Solve. They then click named
 * buttons and assert on the last printed screen. Entries past the saved pack or level stay on
 * their list when clicked. Back pops screens in the order they were opened, and on Home it asks to
 * quit.
 */
using System;
using Xunit;

namespace Tests {
	public class NavigationTests {
		/// <summary>
		/// Expected text of the pack list's three rows, each with a title, a letter-count line and
		/// an experience line, in pack order.
		/// </summary>
		const string Rows = "Pack Title: American Café\nPack Max Letters: 3 Letter Max\nPack Experience: Experience: 0pts\n"
			+ "Pack Title: Italian Café\nPack Max Letters: 4 Letter Max\nPack Experience: Experience: 3pts\n"
			+ "Pack Title: Mexican Café\nPack Max Letters: 4 Letter Max\nPack Experience: Experience: 10pts\n";

		/// <summary>Pack 1 played through: pack 2 is the saved one and the game is on its first level.</summary>
		static Play PackOneDone () {
			Play play = new Play ().Onboarded ();
			// Solve stops at level 3, the last of pack 1, so the two clicks after it pass the
			// pack-complete and pack-intro boards.
			play.Solve (1, 1, 3);
			play.Do ("click \"Pack Complete Button\"", "click \"Pack Intro Button\"");
			Assert.Contains ("Game Level Title: Italian Café #1", play.Screen);
			return play;
		}

		[Fact]
		public void HomeShowsPointsTitleProgressAndHintsAndItsButtonsOpenTheirScreens () {
			Play play = new Play ().Onboarded ();
			play.Do ("swipe CAT", "swipe ACT", "wait 3", "back");
			Assert.Contains ("--- Main | screen: Home | popup: none\nHome Points Label: Experience\nHome Sophistication Total: 1\n"
				+ "Home Position Text: Dishwasher\nHome Progress Percentage: 6%\nHome Hints Label: Hints\nHome Hints Total: 6\n"
				+ "Home Version and Copyright: Letter Soup v1.0 © " + DateTime.Now.Year + " Telvanex, LLC\n", play.Screen);
			Assert.Contains ("popup: Store Panel", play.Do ("click \"Home Store Button\""));
			play.Do ("back", "back"); // the store's close offers free hints
			Assert.Contains ("popup: Settings Panel", play.Do ("click \"Home Settings Button\""));
			play.Do ("back");
			Assert.Contains ("screen: Instructions", play.Do ("click \"Home Instructions Button\""));
			play.Do ("click \"Instructions Close Button\"");
			Assert.Contains ("screen: Pack Select", play.Do ("click \"Home Play Button\""));
		}

		[Fact]
		public void PackListLocksPacksPastTheSavedOneAndAnOpenPackSlidesInItsLevelsBackgroundAndMusic () {
			Play play = PackOneDone ();
			play.Do ("click \"Menu Button\"", "click \"Menu Home Button\"");
			Assert.Contains ("Home Progress Percentage: 18%", play.Screen); // 3 of 17 levels, 17.6%
			play.Do ("click \"Home Play Button\"");
			// The pack list keeps saved pack 2's background and music until a pack is opened.
			Assert.Contains ("screen: Pack Select | popup: none\n" + Rows + "background: a7_bg2 | music: a7_msc3 playing", play.Screen);
			// Pack 3 lies past the saved pack 2, so clicking it leaves the pack list on screen.
			play.Do ("click \"Pack Cell(Clone)\" 3");
			Assert.Contains ("screen: Pack Select", play.Screen);
			// Opening pack 1 switches the background and music to that pack's own.
			play.Do ("click \"Pack Cell(Clone)\" 1");
			Assert.Contains ("screen: Level Select", play.Screen);
			Assert.Contains ("background: a7_bg1 | music: a7_msc0 playing", play.Screen);
		}

		[Fact]
		public void LevelListIgnoresLevelsPastTheSavedOneAndAnOpenLevelSlidesInTheGameThere () {
			Play play = new Play ().Onboarded ();
			// After level 1 is finished, the printed rows begin at Level 2, and level 3 is still
			// locked because the saved level is 2.
			play.Do ("swipe CAT", "swipe ACT", "wait 3", "click \"Menu Button\"", "click \"Menu Home Button\"", "click \"Home Play Button\"", "click \"Pack Cell(Clone)\"");
			Assert.Contains ("screen: Level Select | popup: none\nLevel Title: Level 2\nLevel Total Words: 3 Words\nLevel Solved: Not Solved\n"
				+ "Level Title: Level 3\nLevel Total Words: 3 Words\nLevel Solved: Not Solved\n", play.Screen);
			// Level 3 is past the saved level 2, so the click leaves the list open.
			play.Do ("click \"Level Cell(Clone)\" 3");
			Assert.Contains ("screen: Level Select", play.Screen);
			play.Do ("click \"Level Cell(Clone)\" 1");
			Assert.Contains ("screen: Game | popup: none\nGame Level Title: American Café #1", play.Screen);
		}

		[Fact]
		public void BackGoesOneScreenAtATimeTheBackKeyClosesAPopupAndOnHomeAsksToQuit () {
			Play play = new Play ().Onboarded ();
			// ToPackOne goes through the menu and Home to pack 1's list, and the first level cell
			// then opens the game.
			play.Do (Play.ToPackOne);
			play.Do ("click \"Level Cell(Clone)\"");
			Assert.Contains ("screen: Game", play.Screen);
			Assert.Contains ("screen: Level Select", play.Do ("back"));
			Assert.Contains ("screen: Pack Select", play.Do ("click \"Back Button\""));
			Assert.Contains ("screen: Home", play.Do ("click \"Back Button\""));
			// None of the back steps may log an exception.
			Assert.DoesNotContain ("exception", play.Log);
			play.Do ("click \"Home Settings Button\"");
			// With a popup open, the back key only closes it and prints no quit dialog, which the
			// Printed check confirms.
			Assert.Contains ("screen: Home | popup: none", play.Do ("back"));
			Assert.DoesNotContain ("dialog:", play.Printed);

			// With no popup open on Home, the back key asks to quit.
			Assert.Contains ("dialog: Quit? | Are you sure you want to quit the game? [Yes/No]", play.Do ("back"));
			Assert.Contains ("screen: Home", play.Do ("answer no"));
			Assert.False (play.ended);
			// Answering no keeps the session running and has written no usage seconds yet.
			Assert.False (CryptoPlayerPrefs.HasKey ("userCumulativeSecondsInApp"));
			Assert.Contains ("dialog: Quit?", play.Do ("back"));
			// Answering yes schedules a notification, ends the session, saves the usage seconds
			// and keeps the stored notification id.
			Assert.Contains ("notification #", play.Do ("answer yes"));
			Assert.True (play.ended);
			Assert.True (CryptoPlayerPrefs.HasKey ("userCumulativeSecondsInApp"));
			Assert.NotEqual (-1, CryptoPlayerPrefs.GetInt ("deepNotificationID"));
		}

		[Fact]
		public void TheBackKeyIsIgnoredWhileTheOnboardingSwipeWarningOrReviewPromptIsOpen () {
			Play play = new Play ();
			// On a new session the onboarding is open, and the back key leaves it at step 1.
			Assert.Contains ("popup: JP Onboard\n", play.Do ("back"));
			Assert.Contains ("Onboard Step 1:", play.Screen);
			// Three single-letter swipes open the swipe warning, which the back key also keeps
			// open.
			play.Onboarded ().Do ("swipe T", "swipe T", "swipe T");
			Assert.Contains ("popup: Swipe Warn\n", play.Do ("back"));
			Assert.Contains ("Swipe Warn Text:", play.Screen);

			// A review threshold an hour in the past makes the relaunch open the review prompt.
			CryptoPlayerPrefs.SetString ("reviewRopeTimeThreshold", DateTime.UtcNow.AddHours (-1).ToString ());
			CryptoPlayerPrefs.Save ();
			Play review = play.Relaunch ();
			Assert.Contains ("popup: JP Review\n", review.Screen);
			Assert.Contains ("popup: JP Review\n", review.Do ("back"));
			Assert.Contains ("JP Review Title:", review.Screen);
		}

		[Fact]
		public void TheLogoScrollsTheLevelListBackToTheTop () {
			Play play = new Play ().Onboarded ();
			play.Do ("swipe CAT", "swipe ACT", "wait 3", "back", "click \"Home Play Button\"", "click \"Pack Cell(Clone)\"");
			// Finished level 1 is scrolled out of view, so only the logo brings it back.
			Assert.DoesNotContain ("Level 1", play.Screen);
			// At the top, Level 1 shows its 2 words and the solved mark.
			play.Do ("click \"Letter Soup Cafe Logo\"");
			Assert.Contains ("screen: Level Select | popup: none\nLevel Title: Level 1\nLevel Total Words: 2 Words\nLevel Solved: Solved\n", play.Screen);
		}

		[Fact]
		public void TheMenuClosesItselfThenGoesHomeOrOpensSettingsInstructionsOrTheStore () {
			Play play = new Play ().Onboarded ();
			play.Do ("click \"Menu Button\"");
			// Each menu button closes the menu first, so the Menu Home Label is gone whatever the
			// button opens.
			Assert.Contains ("popup: Settings Panel", play.Do ("click \"Menu Settings Button\""));
			Assert.DoesNotContain ("Menu Home Label", play.Screen);
			play.Do ("click \"Settings Close Button\"", "click \"Menu Button\"");
			Assert.Contains ("popup: Store Panel", play.Do ("click \"Menu Store Button\""));
			Assert.DoesNotContain ("Menu Home Label", play.Screen);
			// Closing the store brings up the free-hints board, which needs its own close click
			// before the menu opens again.
			play.Do ("click \"Store Close Button\"", "click \"Free Hints Close Button\"", "click \"Menu Button\"");
			Assert.Contains ("screen: Instructions | popup: none", play.Do ("click \"Menu Instructions Button\""));
			Assert.DoesNotContain ("Menu Home Label", play.Screen);
			play.Do ("click \"Instructions Close Button\"", "click \"Menu Button\"");
			Assert.Contains ("screen: Home | popup: none", play.Do ("click \"Menu Home Button\""));
			Assert.DoesNotContain ("Menu Home Label", play.Screen);
		}

		[Fact]
		public void InstructionsOpenOnTheFirstCardAndADragPastACardSnapsToTheNextAndMovesTheMarker () {
			Play play = new Play ().Onboarded ();
			play.Do ("back", "click \"Home Instructions Button\"");
			// The marker * in the cards row shows the first card is current.
			Assert.Contains ("screen: Instructions | popup: none\nInstructions Welcome Text: Welcome to the café!", play.Screen);
			Assert.Contains ("\ncards: * o o o\n", play.Screen);
			// A scroll to 0.3 snaps to the second card and moves the marker, and 0.7 snaps to the
			// third.
			play.Do ("scroll \"Instructions Scroll View\" 0.3");
			Assert.Contains ("screen: Instructions | popup: none\nInstructions Swipe Text: Swipe one finger across the letters in the bowl to spell a word.\ncards: o * o o\n", play.Screen);
			play.Do ("scroll \"Instructions Scroll View\" 0.7");
			Assert.Contains ("screen: Instructions | popup: none\nInstructions Find Text: Find every hidden word to finish the level. A starred word earns a free hint.\ncards: o o * o\n", play.Screen);
			play.Do ("click \"Instructions Close Button\"");
			Assert.Contains ("screen: Home | popup: none", play.Screen);
			// Reopening starts on the first card again, not the third where it was left.
			play.Do ("click \"Home Instructions Button\"");
			Assert.Contains ("\nInstructions Welcome Text: Welcome to the café! Every bowl of soup hides a list of words.\ncards: * o o o\n", play.Screen);
		}

		/// <summary>A cover (the instructions) keeps the stack under it: closing it with the back key returns to the
		/// game, and the next ones to the lists and Home in the order they were opened.</summary>
		[Fact]
		public void ACoverClosedByTheBackKeyLeavesTheSceneAndDirectionStacksUnderItInOrder () {
			Play play = new Play ().Onboarded ();
			// Home, then instructions opened and closed, then the pack and level lists into the
			// game, so Home, Pack Select and Level Select sit under the game.
			play.Do ("back", "click \"Home Instructions Button\"", "click \"Instructions Close Button\"", "click \"Home Play Button\"", "click \"Pack Cell(Clone)\"", "click \"Level Cell(Clone)\"");
			play.Do ("click \"Menu Button\"", "click \"Menu Instructions Button\"");
			Assert.Contains ("screen: Instructions", play.Screen);
			// The back key closes the instructions cover and returns to the game, and each further
			// back pops one screen.
			Assert.Contains ("screen: Game | popup: none\nGame Level Title: American Café #1", play.Do ("back"));
			Assert.Contains ("screen: Level Select", play.Do ("back"));
			Assert.Contains ("screen: Pack Select", play.Do ("back"));
			Assert.Contains ("screen: Home", play.Do ("back"));
			Assert.Contains ("dialog: Quit?", play.Do ("back"));
		}

		/// <summary>An earlier pack has every level open and solved; in the saved pack only the levels up to the
		/// saved one open, and the saved level is not solved yet.</summary>
		[Fact]
		public void AnEarlierPackOpensEveryLevelAndTheSavedPackOnlyUpToTheSavedLevel () {
			Play play = PackOneDone ();
			// Pack 2 is saved at level 1, so its list shows levels 1 and 2 unsolved, and level 2,
			// past the saved one, ignores the click.
			play.Do ("click \"Menu Button\"", "click \"Menu Home Button\"", "click \"Home Play Button\"", "click \"Pack Cell(Clone)\" 2");
			Assert.Contains ("screen: Level Select | popup: none\nLevel Title: Level 1\nLevel Total Words: 3 Words\nLevel Solved: Not Solved\n"
				+ "Level Title: Level 2\nLevel Total Words: 7 Words\nLevel Solved: Not Solved\n", play.Screen);
			play.Do ("click \"Level Cell(Clone)\" 2");
			Assert.Contains ("screen: Level Select", play.Screen);
			play.Do ("click \"Back Button\"", "click \"Pack Cell(Clone)\" 1");
			// Pack 1, finished earlier, shows level 3 solved, and that level opens.
			Assert.Contains ("Level Title: Level 3\nLevel Total Words: 3 Words\nLevel Solved: Solved\n", play.Screen);
			play.Do ("click \"Level Cell(Clone)\" 3");
			Assert.Contains ("Game Level Title: American Café #3", play.Screen);
		}
	}
}
