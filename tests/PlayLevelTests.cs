/*
 * Checks play inside a level: swiping words, the keyword's hint reward, hints, stirring the bowl,
 * the swipe warning, pack 3's dictionary disclaimer and the praise for long words. Each test
 * starts onboarded, or relaunched at a chosen pack and level through Play.At, then sends swipes
 * and clicks. It asserts on printed events, the last screen and the prefs. In the words line the
 * starred slot is the keyword and underscores are letters not yet revealed.
 */
using System;
using System.Linq;
using Xunit;

namespace Tests {
	public class PlayLevelTests {
		static string[] Bowl (Play play) {
			// Drops the 6-character "bowl: " prefix and splits on spaces, so "bowl: T C A" gives
			// T, C, A.
			return play.Screen.Split ('\n').First (l => l.StartsWith ("bowl: ")).Substring (6).Trim ().Split (' ');
		}

		static string Saved (string level, string key) {
			// Returns the field's JSON text, so tests look for a word in it with Contains.
			return SimpleJSON_Candy.JSON.Parse (CryptoPlayerPrefs.GetString ("gameState")) [level] [key].ToString ();
		}

		[Fact]
		public void SwipeSolvesAWordOnceAndRejectsANonWord () {
			Play play = new Play ().Onboarded ();
			string solved = play.Do ("swipe ACT");
			// Each swipe echoes its letters as in progress before the word is judged.
			Assert.Contains ("in progress: ACT", solved);
			Assert.Contains ("event: Progress - Correct Word", solved);
			Assert.Contains ("words: ___*, ACT", play.Screen);
			Assert.Contains ("ACT", Saved ("pack1level1", "solved"));

			// A word already solved gives no progress event the second time.
			string again = play.Do ("swipe ACT");
			Assert.DoesNotContain ("event: Progress -", again);
			Assert.Contains ("words: ___*, ACT", play.Screen);

			// TAC uses the bowl's letters but is no word of the level, so it counts as incorrect.
			string wrong = play.Do ("swipe TAC");
			Assert.Contains ("in progress: TAC", wrong);
			Assert.Contains ("event: Progress - Incorrect Word", wrong);
			Assert.Contains ("words: ___*, ACT", play.Screen);
		}

		[Fact]
		public void KeywordRewardsAHint () {
			Play play = new Play ().Onboarded ();
			// Solving the keyword CAT raises the hints from 5 to 6, on screen and in the prefs.
			Assert.Contains ("event: Hints Rewarded - Keyword Solve", play.Do ("swipe CAT"));
			Assert.Contains ("Current Hint Count: +6", play.Screen);
			Assert.Equal (6, CryptoPlayerPrefs.GetInt ("hintCount"));
		}

		[Fact]
		public void KeywordRewardsNothingOnAReplayedLevelOrAfterTheGameIsCompleted () {
			Play play = new Play ().Onboarded ();
			// The first keyword gives a hint, so the count is 6; replaying level 1 from the list
			// then adds none.
			play.Do ("swipe ACT", "swipe CAT", "wait 3");
			Assert.Contains ("American Café #2", play.Screen);
			play.Do (Play.ToPackOne);
			play.Do ("click \"Level Cell(Clone)\"");
			Assert.Contains ("American Café #1", play.Screen);
			Assert.DoesNotContain ("Hints Rewarded", play.Do ("swipe CAT"));
			Assert.Contains ("Current Hint Count: +6", play.Screen);

			// Level 1 again, with the saved progress at level 1 of a later pack.
			Play later = Play.At (2, 1);
			// The save points past pack 1, so the replayed keyword gives nothing and hints stay 5.
			later.Do (Play.ToPackOne);
			later.Do ("click \"Level Cell(Clone)\"");
			Assert.Contains ("American Café #1", later.Screen);
			Assert.DoesNotContain ("Hints Rewarded", later.Do ("swipe CAT"));
			Assert.Contains ("Current Hint Count: +5", later.Screen);

			Play completed = new Play ().Onboarded ();
			// With gameCompletedBefore set and the session relaunched, the keyword is solved but
			// no hint is given.
			CryptoPlayerPrefs.SetString ("gameCompletedBefore", "true");
			CryptoPlayerPrefs.Save ();
			completed = completed.Relaunch ();
			Assert.DoesNotContain ("Hints Rewarded", completed.Do ("swipe CAT"));
			Assert.Contains ("words: CAT*, ___", completed.Screen);
			Assert.Contains ("Current Hint Count: +5", completed.Screen);
		}

		[Fact]
		public void HintsRevealTheNextLetterLeaveTheKeywordLastSolveOnTheLastLetterAndOpenTheStoreWhenNoneAreLeft () {
			Play play = new Play ().Onboarded ();
			// Each hint costs one and reveals the next letter of ACT first. Three hints solve it,
			// then two go to the keyword CAT, whose last letter is held back, leaving 0.
			play.Do ("click \"Hint Button\"");
			Assert.Contains ("words: ___*, A__", play.Screen);
			Assert.Contains ("Current Hint Count: +4", play.Screen);
			Assert.Equal (4, CryptoPlayerPrefs.GetInt ("hintCount"));
			play.Do ("click \"Hint Button\"", "click \"Hint Button\"");
			Assert.Contains ("words: ___*, ACT", play.Screen);
			Assert.Contains ("ACT", Saved ("pack1level1", "solved"));
			play.Do ("click \"Hint Button\"", "click \"Hint Button\"");
			Assert.Contains ("words: CA_*, ACT", play.Screen);
			Assert.DoesNotContain ("Current Hint Count", play.Screen);
			Assert.Equal (0, CryptoPlayerPrefs.GetInt ("hintCount"));
			// At 0 hints the button opens the store and reveals nothing.
			play.Do ("click \"Hint Button\"");
			Assert.Contains ("popup: Store Panel", play.Screen);
			Assert.Contains ("words: CA_*, ACT", play.Screen);
		}

		/// <summary>With three letters a stir leaves none in its place; the button works again once they
		/// have landed, and the new order is saved.</summary>
		[Fact]
		public void StirMovesEveryLetterEachTimeAndTheNewOrderSurvivesARelaunch () {
			Play play = new Play ().Onboarded ();
			// Six stirs in a row, each checked against the order before it.
			for (int i = 0; i < 6; i++) {
				string[] before = Bowl (play);
				Assert.Contains ("event: Progress - Stir", play.Do ("click \"Stir Button\""));
				string[] after = Bowl (play);
				// The same letters remain, but no place keeps its letter.
				Assert.Equal (before.OrderBy (l => l), after.OrderBy (l => l));
				for (int place = 0; place < 3; place++) {
					Assert.NotEqual (before [place], after [place]);
				}
			}
			// A relaunch reads the last stirred order from the saved level.
			Assert.Equal (Bowl (play), Bowl (play.Relaunch ()));
		}

		[Fact]
		public void ThreeQuickTapsOpenTheSwipeWarningWhoseNextTouchGoesToTheGame () {
			Play play = new Play ().Onboarded ();
			// Two single-letter swipes leave no popup, and the third opens the warning.
			play.Do ("swipe C", "swipe C");
			Assert.Contains ("popup: none", play.Screen);
			play.Do ("swipe C");
			Assert.Contains ("popup: Swipe Warn", play.Screen);
			// The next swipe closes the warning and is played in the game.
			Assert.Contains ("in progress: A", play.Do ("swipe A"));
			Assert.Contains ("popup: none", play.Screen);
			Assert.Contains ("in progress: CAT", play.Do ("swipe CAT"));
			Assert.Contains ("words: CAT*, ___", play.Screen);
		}

		[Fact]
		public void SameWrongWordTwiceOnPackThreeOpensTheDictionaryDisclaimer () {
			Play play = Play.At (3, 1);
			Assert.Contains ("Mexican Café #1", play.Screen);
			// SET is no word of pack 3 level 1. The first try opens nothing, and the same wrong
			// word again opens the disclaimer, storing its count and date.
			play.Do ("swipe SET");
			Assert.Contains ("popup: none", play.Screen);
			Assert.Contains ("event: JP - Dictionary Disclaimer", play.Do ("swipe SET"));
			Assert.Contains ("popup: JP Dictionary Disclaimer", play.Screen);
			Assert.Equal (1, CryptoPlayerPrefs.GetInt ("dictionaryDisclaimerCount"));
			Assert.True (DateTime.UtcNow - DateTime.Parse (CryptoPlayerPrefs.GetString ("dateOfLastDictionaryDisclaimer")) < TimeSpan.FromMinutes (5));
			play.Do ("click \"JP Dictionary Disclaimer\"");
			Assert.Contains ("popup: none", play.Screen);
		}

		[Fact]
		public void DictionaryDisclaimerWaitsForPackThreeAndTwentyFourHoursAndStopsAfterThree () {
			Play early = new Play ().Onboarded ();
			// On pack 1 a repeated wrong word opens nothing.
			Assert.DoesNotContain ("Disclaimer", early.Do ("swipe TCA", "swipe TCA"));

			Play play = Play.At (3, 1);
			// Last shown 23 hours ago with count 1 gives no disclaimer. At 25 hours it shows and
			// the count goes to 2. At count 3 it stays shut even after 25 hours.
			CryptoPlayerPrefs.SetString ("dateOfLastDictionaryDisclaimer", DateTime.UtcNow.AddHours (-23).ToString ());
			CryptoPlayerPrefs.SetInt ("dictionaryDisclaimerCount", 1);
			Assert.DoesNotContain ("Disclaimer", play.Do ("swipe SET", "swipe SET"));

			CryptoPlayerPrefs.SetString ("dateOfLastDictionaryDisclaimer", DateTime.UtcNow.AddHours (-25).ToString ());
			CryptoPlayerPrefs.Save ();
			Assert.Contains ("event: JP - Dictionary Disclaimer", play.Do ("swipe SET", "swipe SET"));
			Assert.Equal (2, CryptoPlayerPrefs.GetInt ("dictionaryDisclaimerCount"));
			play.Do ("click \"JP Dictionary Disclaimer\"");

			CryptoPlayerPrefs.SetString ("dateOfLastDictionaryDisclaimer", DateTime.UtcNow.AddHours (-25).ToString ());
			CryptoPlayerPrefs.SetInt ("dictionaryDisclaimerCount", 3);
			Assert.DoesNotContain ("Disclaimer", play.Do ("swipe SET", "swipe SET"));
		}

		[Fact]
		public void LongWordAfterALongPauseOrAHintShowsThePraise () {
			Play play = Play.At (2, 1);
			Assert.Contains ("Italian Café #1", play.Screen);
			// A 31-second wait before the four-letter SOUP earns praise.
			play.Do ("wait 31");
			Assert.Contains ("praise: a7_kSuperlative", play.Do ("swipe SOUP"));
			play.Do ("click \"Hint Button\"");
			// The hint reveals the first letter of OPUS, and that word then earns praise too.
			Assert.Contains ("words: SOUP*, O___, ___", play.Screen);
			Assert.Contains ("praise: a7_kSuperlative", play.Do ("swipe OPUS"));
		}

		[Fact]
		public void PraiseNeedsALongWordAndThreeWrongGuesses () {
			Play play = Play.At (3, 1);
			// EAST alone gets no praise, nor three wrong guesses before the three-letter SEA, nor
			// two before SEAT. Three wrong before the four-letter EATS do.
			Assert.DoesNotContain ("praise", play.Do ("swipe EAST"));
			Assert.DoesNotContain ("praise", play.Do ("swipe SET", "swipe TAS", "swipe SAT", "swipe SEA"));
			Assert.DoesNotContain ("praise", play.Do ("swipe SET", "swipe TAS", "swipe SEAT"));
			Assert.Contains ("praise: a7_kSuperlative", play.Do ("swipe SET", "swipe TAS", "swipe SAT", "swipe EATS"));
			// The words line confirms EAST, SEAT, EATS and SEA were solved.
			Assert.Contains ("words: EAST*, SEAT, EATS, ____, SEA, ___, ___", play.Screen);
		}
	}
}
