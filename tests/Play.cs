// A host session on a fresh prefs file, driven by the host's own commands; tests read what it prints.
using System;
using System.IO;
using Host;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace Tests {
	public class Play {
		readonly StringWriter _output = new StringWriter ();
		readonly Session _session;
		int _mark;

		public readonly string prefs;

		public Play (string prefsFile = null) {
			prefs = prefsFile ?? Path.Combine (Path.GetTempPath (), "a7-test-" + Guid.NewGuid ().ToString ("N") + ".txt");
			Environment.SetEnvironmentVariable ("A7_PREFS", prefs);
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
	}
}
