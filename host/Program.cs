// The start: plays Unity's part. Loads the Intro scene, prints the screen, then reads one command a line:
// swipe LETTERS, click NAME [N], back, scroll NAME X, answer yes|no, pause, resume, redeem AMOUNT TYPE,
// wait SECONDS, quit.
using System;

namespace Host {
	static class Program {
		static int Main () {
			Session session = new Session (Console.Out);
			session.Start ();
			string line;
			while (!session.ended && (line = Console.ReadLine ()) != null) {
				session.Run (line);
			}
			return 0;
		}
	}
}
