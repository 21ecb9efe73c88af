// A host session on a fresh prefs file, driven by the host's own commands; tests read what it prints.
using System;
using System.Collections.Generic;
using System.IO;
using Host;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace Tests {
	public class Play {
		/// <summary>Every level's words, pack by pack, as the level data holds them.</summary>
		static readonly string[][] _words = {
			new[] { "CAT ACT", "TEA EAT ATE", "NOW OWN WON" },
			new[] { "SOUP OPUS UPS", "STAR RATS ARTS ART RAT TAR SAT", "LIPS SLIP LIP SIP", "NOTE TONE ONE TEN TOE", "LIME MILE LIE", "NAME MEAN MAN MEN", "PAST TAPS SPAT SAP TAP" },
			new[] { "EAST SEAT EATS TEAS SEA EAT TEA", "PLAN NAP PAN PAL LAP", "TACO COAT OAT COT", "BEAN BAN NAB", "RICE ICE IRE", "CORN CON NOR", "MEAT TEAM MATE TAME MAT" }
		};

		/// <summary>From the game through the menu and Home to pack 1's level list.</summary>
		public static readonly string[] ToPackOne = { "click \"Menu Button\"", "click \"Menu Home Button\"", "click \"Home Play Button\"", "click \"Pack Cell(Clone)\"" };

		readonly StringWriter _output = new StringWriter ();
		readonly StringWriter _log = new StringWriter ();
		readonly Session _session;
		int _mark;

		public readonly string prefs;

		public Play (string prefsFile = null) {
			prefs = prefsFile ?? Path.Combine (Path.GetTempPath (), "a7-test-" + Guid.NewGuid ().ToString ("N") + ".txt");
			Environment.SetEnvironmentVariable ("A7_PREFS", prefs);
			UnityEngine.Engine.Log = _log;
			_session = new Session (_output);
			_session.Start ();
		}

		public bool ended { get { return _session.ended; } }

		/// <summary>Runs the commands; returns what they printed.</summary>
		public string Do (params string[] commands) {
			_mark = _output.GetStringBuilder ().Length;
			foreach (string command in commands) {
				_session.Run (command);
			}
			return Printed;
		}

		public string Printed { get { return _output.ToString ().Substring (_mark); } }

		/// <summary>The player log: Debug.Log and script exceptions.</summary>
		public string Log { get { return _log.ToString (); } }

		/// <summary>The last screen printed.</summary>
		public string Screen {
			get {
				string all = _output.ToString ();
				return all.Substring (all.LastIndexOf ("--- "));
			}
		}

		/// <summary>A fresh app on the same prefs file, as after quitting and launching again.</summary>
		public Play Relaunch () {
			return new Play (prefs);
		}

		public Play Onboarded () {
			Do ("click \"JP Onboard\"", "click \"JP Onboard\"", "click \"JP Onboard\"");
			return this;
		}

		/// <summary>An onboarded app relaunched with its saved progress at that pack and level.</summary>
		public static Play At (int pack, int level) {
			Play play = new Play ().Onboarded ();
			CryptoPlayerPrefs.SetInt ("currentPack", pack);
			CryptoPlayerPrefs.SetInt ("currentLevel", level);
			CryptoPlayerPrefs.Save ();
			return play.Relaunch ();
		}

		/// <summary>Solves every word of that many levels from the given one on, through the pack-complete
		/// and pack-intro boards between packs; returns what they printed.</summary>
		public string Solve (int pack, int level, int count) {
			List<string> commands = new List<string> ();
			for (int i = 0; i < count; i++) {
				if (level > _words [pack - 1].Length) {
					commands.Add ("click \"Pack Complete Button\"");
					commands.Add ("click \"Pack Intro Button\"");
					pack++;
					level = 1;
				}
				foreach (string word in _words [pack - 1] [level - 1].Split (' ')) {
					commands.Add ("swipe " + word);
				}
				commands.Add ("wait 3");
				level++;
			}
			return Do (commands.ToArray ());
		}
	}
}
