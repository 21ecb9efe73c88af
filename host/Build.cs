// Small helpers the scene builders use to make objects as the Unity editor would have saved them.
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host {
	static class Build {
		/// <summary>
		/// Parents before setting the position, and SetParent keeps local values, so x and y are
		/// local to the parent; a null parent leaves the object at the root.
		/// </summary>
		public static GameObject Obj (string name, GameObject parent, float x = 0f, float y = 0f) {
			GameObject go = new GameObject (name);
			if (parent != null) {
				go.transform.SetParent (parent.transform, false);
			}
			go.transform.localPosition = new Vector3 (x, y, 0f);
			return go;
		}

		public static T Add<T> (GameObject go) where T : Component {
			return go.AddComponent<T> ();
		}

		/// <summary>A UI object: its transform is a RectTransform of the given size.</summary>
		public static GameObject Ui (string name, GameObject parent, float x, float y, float width, float height, float scale = 1f) {
			GameObject go = Obj (name, parent, x, y);
			// The size and scale go on the RectTransform; with scale 0.01, for example, a
			// 540-pixel width spans 5.4 units.
			RectTransform rect = go.AddComponent<RectTransform> ();
			rect.sizeDelta = new Vector2 (width, height);
			rect.localScale = new Vector3 (scale, scale, 1f);
			return go;
		}

		/// <summary>
		/// The text sits on a UI object of the given size, 4 by 0.5 by default, and is created at
		/// the given local position.
		/// </summary>
		public static Text Label (string name, GameObject parent, float x, float y, string text, float width = 4f, float height = 0.5f) {
			Text label = Ui (name, parent, x, y, width, height).AddComponent<Text> ();
			label.text = text;
			return label;
		}

		/// <summary>
		/// Every sprite the builders use comes from here, so all art is a blank sprite of the
		/// requested size under the given name.
		/// </summary>
		public static Sprite Art (string name, float width, float height) {
			return Sprite.Blank (name, width, height);
		}

		public static Image Picture (GameObject go, string sprite, float width = 100f, float height = 100f) {
			Image image = go.AddComponent<Image> ();
			image.sprite = Art (sprite, width, height);
			return image;
		}

		public static SpriteRenderer Renderer (GameObject go, string sprite, float width, float height) {
			SpriteRenderer renderer = go.AddComponent<SpriteRenderer> ();
			renderer.sprite = Art (sprite, width, height);
			return renderer;
		}

		/// <summary>An image button whose click calls target.method (the scene's persistent listener).</summary>
		public static Button Button (string name, GameObject parent, float x, float y, Component target, string method, params object[] arguments) {
			// Each button is a 1-by-1 UI object with the a7_button picture. With a null target no
			// listener is added, so the caller can wire it later through Click.
			GameObject go = Ui (name, parent, x, y, 1f, 1f);
			Picture (go, "a7_button");
			Button button = go.AddComponent<Button> ();
			if (target != null) {
				button.onClick.AddPersistentListener (target, method, arguments);
			}
			return button;
		}

		public static void Click (Button button, Component target, string method, params object[] arguments) {
			// Adds another persistent listener alongside any already there; unlike Button, it does
			// not check target for null.
			button.onClick.AddPersistentListener (target, method, arguments);
		}

		public static void Trigger (GameObject go, EventTriggerType type, Component target, string method) {
			// Reuses an existing EventTrigger, so repeated calls append entries to one component:
			// PointerDown and then PointerUp give one trigger with two entries.
			EventTrigger trigger = go.GetComponent<EventTrigger> () ?? go.AddComponent<EventTrigger> ();
			EventTrigger.Entry entry = new EventTrigger.Entry { eventID = type };
			entry.callback.AddPersistentListener (target, method);
			trigger.triggers.Add (entry);
		}

		public static DOTweenAnimation Tween (GameObject go, string id, DOTweenAnimationType type, float duration, Vector3 end, bool relative = false, float delay = 0f, bool autoPlay = false) {
			// Every setting is given explicitly. With autoPlay false by default, the tween waits
			// to be started through its id.
			DOTweenAnimation anim = go.AddComponent<DOTweenAnimation> ();
			anim.id = id;
			anim.animationType = type;
			anim.duration = duration;
			anim.endValueV3 = end;
			anim.isRelative = relative;
			anim.delay = delay;
			anim.autoPlay = autoPlay;
			return anim;
		}

		public static DOTweenAnimation Fade (GameObject go, string id, float alpha, float duration, float delay = 0f) {
			// A fade's target alpha goes in endValueFloat. The vector end value passed here is
			// zero.
			DOTweenAnimation anim = Tween (go, id, DOTweenAnimationType.Fade, duration, Vector3.zero, false, delay);
			anim.endValueFloat = alpha;
			return anim;
		}

		public static DOTweenAnimation Tint (GameObject go, string id, Color color, float duration) {
			DOTweenAnimation anim = Tween (go, id, DOTweenAnimationType.Color, duration, Vector3.zero);
			anim.endValueColor = color;
			return anim;
		}

		/// <summary>A tween that leaves its object as it is: the buttons' out tweens.</summary>
		public static DOTweenAnimation Still (GameObject go, string id) {
			// The end value is the object's current scale, so the 0.2-second scale tween ends
			// where it starts.
			return Tween (go, id, DOTweenAnimationType.Scale, 0.2f, go.transform.localScale);
		}

		public static AudioClip Sound (string name) {
			// Clips are loaded from the Sounds folder under the bare name, as in
			// Sound("a7_sndBack").
			return Resources.Load<AudioClip> ("Sounds/" + name);
		}

		public static Color Rgb (int r, int g, int b) {
			// The byte casts wrap anything outside 0–255, so 256 becomes 0. Alpha is always fully
			// opaque.
			return new Color32 ((byte)r, (byte)g, (byte)b, 255);
		}
	}
}
