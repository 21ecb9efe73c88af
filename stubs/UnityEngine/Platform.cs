// Stand-in for the Unity engine (not Unity itself): cameras, art and sound objects, input, screen, player
// prefs, resources and scenes, doing plainly what Unity does; nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine {
	public class Camera : Behaviour {
		public float orthographicSize = 5f;
		public bool orthographic = true;

		/// <summary>The enabled "Main Camera".</summary>
		public static Camera main {
			// Picks among enabled cameras by the object name "Main Camera", where Unity picks the
			// first enabled camera tagged MainCamera.
			get { return allCameras.FirstOrDefault (c => c.gameObject.name == "Main Camera"); }
		}

		/// <summary>Enabled cameras of the loaded scene.</summary>
		public static Camera[] allCameras {
			get {
				return Engine.SceneRoots ().SelectMany (r => r.GetComponentsInChildren<Camera> ()).Where (c => c.enabled && c.gameObject.activeInHierarchy).ToArray ();
			}
		}

		float halfHeight { get { return orthographicSize; } }
		float halfWidth { get { return orthographicSize * Screen.width / Screen.height; } }

		/// <summary>
		/// Always maps as an unrotated orthographic camera, ignoring the orthographic flag and the
		/// rotation, where Unity also maps perspective cameras; screen (540, 960) gives the
		/// camera's own x and y.
		/// </summary>
		public Vector3 ScreenToWorldPoint (Vector3 screen) {
			Vector3 p = transform.position;
			return new Vector3 (p.x + (screen.x / Screen.width - 0.5f) * 2f * halfWidth, p.y + (screen.y / Screen.height - 0.5f) * 2f * halfHeight, p.z + screen.z);
		}

		public Vector3 WorldToScreenPoint (Vector3 world) {
			Vector3 p = transform.position;
			return new Vector3 (((world.x - p.x) / (2f * halfWidth) + 0.5f) * Screen.width, ((world.y - p.y) / (2f * halfHeight) + 0.5f) * Screen.height, world.z - p.z);
		}
	}

	/// <summary>A blank picture: a name and a size in pixels, 100 pixels a world unit.</summary>
	public class Sprite : Object {
		public Rect rect { get; private set; }
		public float pixelsPerUnit { get { return 100f; } }
		public Bounds bounds { get { return new Bounds (Vector3.zero, new Vector3 (rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); } }

		public static Sprite Blank (string name, float width, float height) {
			return new Sprite { name = name, rect = new Rect (0f, 0f, width, height) };
		}
	}

	public class AudioClip : Object {
	}

	public class Font : Object {
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		/// <summary>
		/// After Play with a clip set, isPlaying stays true until Stop, where Unity clears it when
		/// a clip that does not loop ends; PlayOneShot only records the clip.
		/// </summary>
		public bool isPlaying { get; private set; }
		public AudioClip lastOneShot { get; private set; }

		public void Play () {
			isPlaying = clip != null;
		}

		public void Stop () {
			isPlaying = false;
		}

		public void PlayOneShot (AudioClip oneShot) {
			lastOneShot = oneShot;
		}
	}

	public class Renderer : Component {
		[SerializeField]
		bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
	}

	public class SpriteRenderer : Renderer {
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class LineRenderer : Renderer {
		Vector3[] _positions = new Vector3[0];
		public float startWidth, endWidth;
		public Color startColor = Color.white, endColor = Color.white;

		public int positionCount {
			get { return _positions.Length; }
			set { Array.Resize (ref _positions, value); }
		}

		public void SetPositions (Vector3[] positions) {
			Array.Copy (positions, _positions, Math.Min (positions.Length, _positions.Length));
		}

		public Vector3 GetPosition (int index) {
			return _positions [index];
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public Touch (Vector2 position, TouchPhase phase) : this () {
			this.position = position;
			this.phase = phase;
		}

		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
		public int fingerId { get; set; }
	}

	public enum KeyCode { None = 0, Escape = 27 }

	/// <summary>The host sets the touches and key presses for one frame.</summary>
	public static class Input {
		static Touch[] _touches = new Touch[0];
		static readonly HashSet<KeyCode> _keysUp = new HashSet<KeyCode> ();

		public static bool multiTouchEnabled { get; set; }
		public static Touch[] touches { get { return (Touch[])_touches.Clone (); } }
		public static int touchCount { get { return _touches.Length; } }

		public static bool GetKeyUp (KeyCode key) {
			return _keysUp.Contains (key);
		}

		public static void SetTouches (params Touch[] touches) {
			_touches = touches;
		}

		public static void SetKeyUp (KeyCode key) {
			_keysUp.Add (key);
		}

		internal static void Clear () {
			_touches = new Touch[0];
			_keysUp.Clear ();
		}
	}

	public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

	public static class SleepTimeout {
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen {
		/// <summary>
		/// Fixed portrait size and dpi, where Unity reports the device's; Camera uses this
		/// 1080:1920 ratio for its half-width.
		/// </summary>
		public static int width { get { return 1080; } }
		public static int height { get { return 1920; } }
		public static float dpi { get { return 420f; } }
		public static int sleepTimeout { get; set; }
		public static ScreenOrientation orientation { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
	}

	public static class SystemInfo {
		public static string deviceModel { get { return "Stand-in Phone"; } }
		public static string graphicsDeviceName { get { return "Stand-in GPU"; } }
		public static string operatingSystem { get { return "Stand-in OS"; } }
	}

	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

	public static class Application {
		public static ThreadPriority backgroundLoadingPriority { get; set; }

		/// <summary>OnApplicationQuit is sent and the prefs are written, then the host ends the run.</summary>
		public static void Quit () {
			Engine.Quit ();
		}

		/// <summary>
		/// Only prints the address to the log, where Unity opens it.
		/// </summary>
		public static void OpenURL (string url) {
			Engine.Print ("open url: " + url);
		}
	}

	public class WWW {
		/// <summary>Spaces become '+'.</summary>
		public static string EscapeURL (string s) {
			return System.Net.WebUtility.UrlEncode (s);
		}
	}

	public static class Debug {
		public static void Log (object message) {
			Engine.Log.WriteLine (message);
		}
	}

	/// <summary>Strings kept in a file; Save writes it. The path comes from A7_PREFS
	/// (default playerprefs.txt in the working folder).</summary>
	public static class PlayerPrefs {
		/// <summary>
		/// Keeps only strings, in a tab-separated text file with backslash escapes, where Unity
		/// also stores ints and floats, in each platform's own storage.
		/// </summary>
		static Dictionary<string, string> _values;

		static string path {
			get { return Environment.GetEnvironmentVariable ("A7_PREFS") ?? "playerprefs.txt"; }
		}

		static Dictionary<string, string> values {
			get {
				if (_values == null) {
					Reload ();
				}
				return _values;
			}
		}

		internal static void Reload () {
			_values = new Dictionary<string, string> ();
			if (File.Exists (path)) {
				foreach (string line in File.ReadAllLines (path)) {
					int tab = line.IndexOf ('\t');
					if (tab > 0) {
						_values [Unescape (line.Substring (0, tab))] = Unescape (line.Substring (tab + 1));
					}
				}
			}
		}

		public static bool HasKey (string key) { return values.ContainsKey (key); }
		public static string GetString (string key) { string value; return values.TryGetValue (key, out value) ? value : string.Empty; }
		public static void SetString (string key, string value) { values [key] = value; }
		public static void DeleteKey (string key) { values.Remove (key); }

		public static void Save () {
			StringBuilder text = new StringBuilder ();
			foreach (KeyValuePair<string, string> pair in values) {
				text.Append (Escape (pair.Key)).Append ('\t').Append (Escape (pair.Value)).Append ('\n');
			}
			File.WriteAllText (path, text.ToString ());
		}

		static string Escape (string s) {
			return s.Replace ("\\", "\\\\").Replace ("\t", "\\t").Replace ("\n", "\\n");
		}

		static string Unescape (string s) {
			StringBuilder result = new StringBuilder ();
			for (int i = 0; i < s.Length; i++) {
				if (s [i] == '\\' && i + 1 < s.Length) {
					char c = s [++i];
					result.Append (c == 't' ? '\t' : (c == 'n' ? '\n' : c));
				} else {
					result.Append (s [i]);
				}
			}
			return result.ToString ();
		}
	}

	public class YieldInstruction {
	}

	public class WaitForFixedUpdate : YieldInstruction {
	}

	public class AsyncOperation : YieldInstruction {
	}

	/// <summary>Assets the host registers by path; art, sound and fonts not registered load as blank
	/// placeholders named by the path's last part.</summary>
	public static class Resources {
		static readonly Dictionary<string, Object[]> _assets = new Dictionary<string, Object[]> ();
		static readonly Dictionary<string, Object> _placeholders = new Dictionary<string, Object> ();

		public static void Register (string path, params Object[] assets) {
			foreach (Object asset in assets) {
				if (asset is GameObject) {
					Engine.MakeAsset ((GameObject)asset);
				}
			}
			_assets [path] = assets;
		}

		internal static void Reset () {
			_assets.Clear ();
			_placeholders.Clear ();
		}

		public static Object Load (string path) {
			Object[] found;
			return _assets.TryGetValue (path, out found) ? found [0] : null;
		}

		/// <summary>
		/// An unregistered path, or one whose first asset is not a T, gives a cached blank Sprite,
		/// AudioClip or Font placeholder, where Unity returns null.
		/// </summary>
		public static T Load<T> (string path) where T : Object {
			Object[] found;
			if (_assets.TryGetValue (path, out found) && found [0] is T) {
				return (T)found [0];
			}
			return Placeholder<T> (path);
		}

		public static T[] LoadAll<T> (string path) where T : Object {
			Object[] found;
			return _assets.TryGetValue (path, out found) ? found.OfType<T> ().ToArray () : new T[0];
		}

		static T Placeholder<T> (string path) where T : Object {
			string name = path.Substring (path.LastIndexOf ('/') + 1);
			Object placeholder;
			if (!_placeholders.TryGetValue (typeof(T).Name + path, out placeholder)) {
				if (typeof(T) == typeof(Sprite)) {
					placeholder = Sprite.Blank (name, 100f, 100f);
				} else if (typeof(T) == typeof(AudioClip) || typeof(T) == typeof(Font)) {
					placeholder = (Object)Activator.CreateInstance (typeof(T));
					placeholder.name = name;
				} else {
					return null;
				}
				_placeholders [typeof(T).Name + path] = placeholder;
			}
			return (T)placeholder;
		}
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		/// <summary>At the end of the frame the loaded scene is destroyed and the named one built.</summary>
		public static AsyncOperation LoadSceneAsync (string sceneName) {
			Engine.LoadSceneAtEndOfFrame (sceneName);
			return new AsyncOperation ();
		}
	}
}
