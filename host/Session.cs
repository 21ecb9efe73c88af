// One run of the game as Unity would play it on a phone: a fresh app, the Intro scene, then typed commands
// turned into touches, key presses and clicks; after each, the frames run and the screen prints as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Telvanex;
using Telvanex.A7;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host {
	public class Session {
		readonly TextWriter _out;

		/// <summary>The game's static fields as the first commit initializes them, read before the first
		/// session changes them (reading a field runs its type's initializer) and put back in each later one.</summary>
		static Dictionary<FieldInfo, object> _launchValues;

		public bool ended { get; private set; }

		public Session (TextWriter output) {
			_out = output;
		}

		/// <summary>Starts as a fresh app would: the engine, the stand-ins and the game's own static state
		/// as at launch, then the Intro scene, which loads Main.</summary>
		public void Start () {
			Engine.Out = _out;
			Engine.Reset ();
			if (_launchValues == null) {
				_launchValues = new Dictionary<FieldInfo, object> ();
				foreach (Type type in typeof(Main).Assembly.GetTypes ().Where (t => !t.IsGenericTypeDefinition)) {
					foreach (FieldInfo field in type.GetFields (BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (!field.IsLiteral && !field.IsInitOnly) {
							_launchValues [field] = field.GetValue (null);
						}
					}
				}
			}
			foreach (KeyValuePair<FieldInfo, object> launch in _launchValues) {
				launch.Key.SetValue (null, launch.Value);
			}
			Scenes.Register ();
			Engine.LoadScene ("Intro");
			Settle (1f);
			PrintScreen ();
		}

		/// <summary>Runs one typed command; false when it was refused.</summary>
		public bool Run (string line) {
			List<string> words = Split (line);
			if (words.Count == 0) {
				return true;
			}
			string command = words [0].ToLowerInvariant ();
			string argument = string.Join (" ", words.Skip (1));
			bool done = true;
			float seconds = 1f;
			switch (command) {
			case "swipe":
				done = Swipe (argument.Replace (" ", string.Empty).ToUpperInvariant ());
				break;
			case "click":
				int index = 1;
				if (words.Count > 2 && int.TryParse (words [words.Count - 1], out index)) {
					argument = string.Join (" ", words.Skip (1).Take (words.Count - 2));
				} else {
					index = 1;
				}
				done = Click (argument, index);
				break;
			case "back":
				Input.SetKeyUp (KeyCode.Escape);
				break;
			case "scroll":
				float x;
				done = words.Count > 2 && float.TryParse (words [words.Count - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && Scroll (string.Join (" ", words.Skip (1).Take (words.Count - 2)), x);
				break;
			case "answer":
				done = AndroidDialog.Answer (argument.Trim ().ToLowerInvariant () == "yes");
				break;
			case "pause":
			case "resume":
				Engine.SetPaused (command == "pause");
				break;
			case "redeem":
				int amount;
				done = words.Count == 3 && int.TryParse (words [1], out amount) && Redeem (amount, words [2]);
				break;
			case "wait":
				done = float.TryParse (argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds);
				break;
			case "quit":
				Engine.Quit ();
				ended = true;
				return true;
			default:
				done = false;
				break;
			}
			if (!done) {
				_out.WriteLine ("refused: " + line);
			}
			Settle (seconds);
			PrintScreen ();
			ended = Engine.quitRequested;
			return done;
		}

		static List<string> Split (string line) {
			List<string> words = new List<string> ();
			StringBuilder word = new StringBuilder ();
			bool quoted = false;
			foreach (char c in line.Trim ()) {
				if (c == '"') {
					quoted = !quoted;
				} else if (c == ' ' && !quoted) {
					if (word.Length > 0) {
						words.Add (word.ToString ());
					}
					word.Clear ();
				} else {
					word.Append (c);
				}
			}
			if (word.Length > 0) {
				words.Add (word.ToString ());
			}
			return words;
		}

		/// <summary>At least the given game time, then until nothing is pending (10 s at most).</summary>
		void Settle (float seconds) {
			int frames = 0;
			string praise = null;
			while (!Engine.quitRequested && (frames < seconds * 30f || (Engine.busy && frames < 300))) {
				Engine.RunFrame ();
				frames++;
				// The praise graphic is gone within a second, so it prints as it appears.
				string shown = ScreenText.Praise ();
				if (shown != null && shown != praise) {
					_out.WriteLine ("praise: " + shown);
				}
				praise = shown;
			}
		}

		/// <summary>One touch moving over the bowl's letters in that order, then lifted.</summary>
		bool Swipe (string letters) {
			List<SoupNoodle> bowl = ScreenText.Bowl ();
			List<Vector3> points = new List<Vector3> ();
			foreach (char letter in letters) {
				SoupNoodle noodle = bowl.FirstOrDefault (n => n.GetComponent<Text> ().text == letter.ToString ());
				if (noodle == null) {
					return false;
				}
				bowl.Remove (noodle);
				points.Add (Camera.main.WorldToScreenPoint (noodle.transform.position));
			}
			if (points.Count == 0) {
				return false;
			}
			for (int i = 0; i < points.Count; i++) {
				Input.SetTouches (new Touch (points [i], i == 0 ? TouchPhase.Began : TouchPhase.Moved));
				Engine.RunFrame ();
			}
			GameObject bubble = GameObject.Find ("InProgress Text");
			if (bubble != null) {
				LineRenderer line = GameObject.Find ("Noodle").GetComponent<LineRenderer> ();
				_out.WriteLine ("in progress: " + bubble.GetComponent<Text> ().text + " | lit: " + string.Join (" ", ScreenText.Bowl ().Where (n => n.touched).Select (n => n.GetComponent<Text> ().text)) + " | line: " + (line.enabled ? line.positionCount : 0) + " points");
			}
			// A finger lifted over a popup that is a button itself (the swipe warning, the onboarding)
			// clicks it, as Unity's event system does.
			var popup = CandyBase.instance != null ? CandyBase.instance.currentPopup : null;
			Button cover = popup != null ? popup.GetComponent<Button> () : null;
			if (cover != null && cover.enabled && cover.IsInteractable ()) {
				cover.onClick.Invoke ();
			}
			Input.SetTouches (new Touch (points [points.Count - 1], TouchPhase.Ended));
			return true;
		}

		/// <summary>The Nth active object of that name: pointer down and up to its event triggers, then its
		/// button's click; refused when the button is not interactable, the object is off screen or behind
		/// the open popup.</summary>
		bool Click (string name, int index) {
			GameObject target = ScreenText.Objects ().Where (o => o.name == name).Skip (index - 1).FirstOrDefault ();
			if (target == null) {
				return false;
			}
			Button button = target.GetComponent<Button> ();
			if (button == null || !button.enabled || !button.IsInteractable () || !ScreenText.Reachable (target)) {
				return false;
			}
			PointerEventData pointer = new PointerEventData (null) { position = Camera.main.WorldToScreenPoint (target.transform.position) };
			EventTrigger trigger = target.GetComponent<EventTrigger> ();
			if (trigger != null) {
				trigger.OnPointerDown (pointer);
				trigger.OnPointerUp (pointer);
			}
			button.onClick.Invoke ();
			return true;
		}

		/// <summary>Drags the scroll view to a horizontal position from 0 to 1.</summary>
		bool Scroll (string name, float x) {
			GameObject target = ScreenText.Objects ().FirstOrDefault (o => o.name == name);
			ScrollRect scroll = target == null ? null : target.GetComponent<ScrollRect> ();
			if (scroll == null) {
				return false;
			}
			PointerEventData pointer = new PointerEventData (null);
			scroll.OnBeginDrag (pointer);
			scroll.normalizedPosition = new Vector2 (x, scroll.normalizedPosition.y);
			Engine.RunFrame ();
			scroll.OnEndDrag (pointer);
			return true;
		}

		/// <summary>The gift-coupon service calling the game.</summary>
		bool Redeem (int amount, string type) {
			if (Main.MainInstance () == null) {
				return false;
			}
			try {
				Main.MainInstance ().CandyCreditRedeemedValue (amount, type);
			} catch (Exception e) {
				Engine.LogException (e);
			}
			return true;
		}

		void PrintScreen () {
			_out.Write (ScreenText.Text ());
		}
	}
}
