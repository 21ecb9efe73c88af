// The screen as text: the scene and open popup, every visible text, the bowl's letters in their order,
// the answer words with '_' for a hidden letter (a keyword marked '*'), the switches, the instructions' page
// markers ('*' the current card), the background and music, the swipe line and the buttons a finger could press.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Telvanex;
using Telvanex.A7;
using UnityEngine;
using UnityEngine.UI;

namespace Host {
	public static class ScreenText {
		/// <summary>Active objects of the loaded scene, depth first.</summary>
		public static IEnumerable<GameObject> Objects () {
			return Engine.SceneRoots ().Where (r => r.activeSelf).SelectMany (Walk);
		}

		static IEnumerable<GameObject> Walk (GameObject go) {
			yield return go;
			foreach (Transform child in go.transform) {
				if (child.gameObject.activeSelf && child.gameObject != null) {
					foreach (GameObject member in Walk (child.gameObject)) {
						yield return member;
					}
				}
			}
		}

		/// <summary>Some of the object (its rect, or its position) lies within the camera's view and within the
		/// scroll views it sits in (their masks clip it), and it is not scaled away to nothing.</summary>
		public static bool OnScreen (Transform t) {
			Camera camera = Camera.main;
			if (camera == null) {
				return true;
			}
			if (Mathf.Abs (t.lossyScale.x) < 1e-4f || Mathf.Abs (t.lossyScale.y) < 1e-4f) {
				return false;
			}
			Vector3 min, max;
			Corners (camera, t, out min, out max);
			for (Transform view = t.parent; view != null; view = view.parent) {
				if (view.GetComponent<ScrollRect> () != null) {
					Vector3 viewMin, viewMax;
					Corners (camera, view, out viewMin, out viewMax);
					if (max.x < viewMin.x || min.x > viewMax.x || max.y < viewMin.y || min.y > viewMax.y) {
						return false;
					}
				}
			}
			return max.x >= 0f && min.x <= UnityEngine.Screen.width && max.y >= 0f && min.y <= UnityEngine.Screen.height;
		}

		static void Corners (Camera camera, Transform t, out Vector3 min, out Vector3 max) {
			RectTransform rt = t as RectTransform;
			Rect rect = rt != null ? rt.rect : new Rect (0f, 0f, 0f, 0f);
			Vector3 scale = t.lossyScale;
			min = camera.WorldToScreenPoint (t.position + new Vector3 (rect.xMin * scale.x, rect.yMin * scale.y, 0f));
			max = camera.WorldToScreenPoint (t.position + new Vector3 (rect.xMax * scale.x, rect.yMax * scale.y, 0f));
		}

		/// <summary>The bowl's letters from the top of the circle, counterclockwise.</summary>
		public static List<SoupNoodle> Bowl () {
			GameObject canvas = GameObject.Find ("Noodle Canvas");
			if (canvas == null) {
				return new List<SoupNoodle> ();
			}
			return canvas.transform.Cast<Transform> ().Select (t => t.GetComponent<SoupNoodle> ()).Where (n => n != null)
				.OrderBy (n => Angle (n.transform.localPosition)).ToList ();
		}

		static float Angle (Vector3 p) {
			float angle = (float)System.Math.Atan2 (p.y, p.x) - Mathf.PI / 2f;
			while (angle < -0.01f) {
				angle += 2f * Mathf.PI;
			}
			return angle;
		}

		static string Words () {
			GameObject canvas = GameObject.Find ("Answer Canvas");
			List<string> words = new List<string> ();
			if (canvas == null) {
				return string.Empty;
			}
			foreach (Transform child in canvas.transform) {
				AnswerBox box = child.GetComponent<AnswerBox> ();
				Text letter = box == null ? null : box.GetComponentInChildren<Text> ();
				if (box == null || letter.color.a < 0.05f) {
					continue;
				}
				if (box.order == 0 || words.Count == 0) {
					words.Add (box.isKeyword ? "*" : string.Empty);
				}
				string last = words [words.Count - 1];
				bool keyword = last.EndsWith ("*");
				words [words.Count - 1] = last.TrimEnd ('*') + (letter.enabled ? letter.text : "_") + (keyword ? "*" : string.Empty);
			}
			return string.Join (", ", words);
		}

		public static string Text () {
			StringBuilder screen = new StringBuilder ();
			string scene = Engine.loadedScene;
			if (CandyBase.instance != null) {
				scene += " | screen: " + (CandyBase.instance.currentScene != null ? CandyBase.instance.currentScene.name : "none");
				scene += " | popup: " + (CandyBase.instance.currentPopup != null ? CandyBase.instance.currentPopup.name : "none");
			}
			screen.AppendLine ("--- " + scene);
			List<string> buttons = new List<string> ();
			foreach (GameObject go in Objects ()) {
				if (InsideOf<AnswerBox> (go) || go.GetComponent<SoupNoodle> () != null) {
					continue;
				}
				Text text = go.GetComponent<Text> ();
				if (text != null && text.enabled && text.color.a > 0.05f && text.text.Length > 0 && OnScreen (go.transform)) {
					screen.AppendLine (go.name + ": " + text.text.Replace ("\n", " / "));
				}
				SwitchButton toggle = go.GetComponent<SwitchButton> ();
				if (toggle != null) {
					screen.AppendLine (go.name + ": " + (go.GetComponent<Image> ().color == Scenes.switchOn ? "on" : "off"));
				}
				NR_Busy.BusyIndicator busy = go.GetComponent<NR_Busy.BusyIndicator> ();
				if (busy != null) {
					screen.AppendLine (go.name + ": " + (busy.isOn ? "on" : "off"));
				}
				Button button = go.GetComponent<Button> ();
				if (button != null && button.enabled && button.IsInteractable () && Reachable (go)) {
					buttons.Add (go.name);
				}
			}
			List<SoupNoodle> bowl = Bowl ();
			if (bowl.Count > 0) {
				screen.AppendLine ("bowl: " + string.Join (" ", bowl.Select (n => n.GetComponent<Text> ().text)));
				screen.AppendLine ("words: " + Words ());
			}
			GameObject markers = GameObject.Find ("Instructions Card Markers");
			if (markers != null) {
				screen.AppendLine ("cards: " + string.Join (" ", markers.transform.Cast<Transform> ().Select (m => m.GetComponent<Image> ().sprite.name == "a7_pageControl_activeDot" ? "*" : "o")));
			}
			GameObject line = GameObject.Find ("Noodle");
			if (line != null && line.GetComponent<LineRenderer> ().enabled && line.GetComponent<LineRenderer> ().positionCount > 0) {
				screen.AppendLine ("line: " + line.GetComponent<LineRenderer> ().positionCount + " points");
			}
			GameObject background = GameObject.Find ("Background");
			if (background != null) {
				AudioSource music = background.GetComponent<AudioSource> ();
				screen.AppendLine ("background: " + background.GetComponent<SpriteRenderer> ().sprite.name + " | music: " + (music.clip != null ? music.clip.name : "none") + (music.isPlaying ? " playing" : " stopped") + " at volume " + music.volume.ToString ("0.##", System.Globalization.CultureInfo.InvariantCulture));
			}
			if (buttons.Count > 0) {
				screen.AppendLine ("buttons: " + string.Join (", ", buttons));
			}
			return screen.ToString ();
		}

		/// <summary>The praise graphic's sprite while it is active and visible, else null.</summary>
		public static string Praise () {
			GameObject praise = GameObject.Find ("kSuperlative");
			if (praise == null || praise.GetComponent<SpriteRenderer> ().color.a < 0.05f || !OnScreen (praise.transform)) {
				return null;
			}
			return praise.GetComponent<SpriteRenderer> ().sprite.name;
		}

		/// <summary>A finger could press it: on screen, and inside the open popup if there is one (a popup
		/// covers the screen, so what lies behind it takes no touch).</summary>
		public static bool Reachable (GameObject go) {
			var popup = CandyBase.instance != null ? CandyBase.instance.currentPopup : null;
			if (popup != null && !go.transform.IsChildOf (popup.transform)) {
				return false;
			}
			return OnScreen (go.transform);
		}

		static bool InsideOf<T> (GameObject go) where T : Component {
			for (Transform t = go.transform; t != null; t = t.parent) {
				if (t.GetComponent<T> () != null) {
					return true;
				}
			}
			return false;
		}
	}
}
