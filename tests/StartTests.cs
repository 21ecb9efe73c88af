using Xunit;

namespace Tests {
	public class StartTests {
		[Fact]
		public void FirstRunShowsOnboardingOverLevelOneAndASolvedWordSurvivesARelaunch () {
			Play play = new Play ();
			Assert.Contains ("popup: JP Onboard", play.Screen);
			Assert.Contains ("Game Level Title: American Café #1", play.Screen);
			Assert.Contains ("words: ___*, ___", play.Screen);
			play.Onboarded ();
			Assert.Contains ("popup: none", play.Screen);
			play.Do ("swipe CAT");
			Assert.Contains ("words: CAT*, ___", play.Screen);
			play.Do ("quit");
			Assert.True (play.ended);

			Play again = play.Relaunch ();
			Assert.Contains ("popup: none", again.Screen);
			Assert.Contains ("words: CAT*, ___", again.Screen);
		}
	}
}
