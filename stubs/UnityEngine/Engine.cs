// Stand-in for the Unity engine (not Unity itself): the player loop. Not Unity API: the host drives it
// (register scenes, run frames, pause and resume, reset between sessions); the stand-ins use its hooks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		class Timer {
			public MonoBehaviour target;
			public string method;
			public float due, repeat;
		}

		static readonly List<GameObject> _roots = new List<GameObject> ();
		static readonly List<Component> _components = new List<Component> ();
		static readonly List<Object> _destroyQueue = new List<Object> ();
		static readonly List<Timer> _timers = new List<Timer> ();
		static readonly List<IEnumerator> _coroutines = new List<IEnumerator> ();
		static List<Action> _nextFrame = new List<Action> ();
		static readonly Dictionary<string, Action> _sceneBuilders = new Dictionary<string, Action> ();
		static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo> ();
		static string _pendingScene;
		static bool _loading;

		public static TextWriter Out = Console.Out;
		public static TextWriter Log = Console.Error;

		/// <summary>Raised by Reset: every stand-in clears its static state.</summary>
		public static event Action Resetting;

		public static string loadedScene { get; private set; }
		public static bool quitRequested { get; internal set; }

		public static void Print (string line) {
			Out.WriteLine (line);
		}

		public static void LogException (Exception e) {
			while (e is TargetInvocationException && e.InnerException != null) {
				e = e.InnerException;
			}
			Log.WriteLine ("exception: " + e);
		}

		public static void RegisterScene (string name, Action build) {
			_sceneBuilders [name] = build;
		}

		public static void NextFrame (Action action) {
			_nextFrame.Add (action);
		}

		/// <summary>Tweens playing, one-shot invokes, next-frame answers or a scene load still to come.</summary>
		public static bool busy {
			get { return DG.Tweening.DOTween.Playing () || _timers.Any (t => t.repeat < 0f) || _nextFrame.Count > 0 || _pendingScene != null || _coroutines.Count > 0; }
		}

		public static IEnumerable<GameObject> SceneRoots () {
			return _roots.ToArray ();
		}

		/// <summary>A fresh app: no scene, no objects, no resources, prefs read again, stand-ins cleared.</summary>
		public static void Reset () {
			_roots.Clear ();
			_components.Clear ();
			_destroyQueue.Clear ();
			_timers.Clear ();
			_coroutines.Clear ();
			_nextFrame.Clear ();
			_sceneBuilders.Clear ();
			_pendingScene = null;
			_loading = false;
			loadedScene = null;
			quitRequested = false;
			Time.Reset ();
			Input.Clear ();
			Input.multiTouchEnabled = true;
			Resources.Reset ();
			PlayerPrefs.Reload ();
			DG.Tweening.DOTween.Reset ();
			CryptoPlayerPrefs.Reset ();
			FyberPlugin.FyberCallback.Reset ();
			AndroidDialog.Reset ();
			SA.Common.Pattern.Singletons.Reset ();
			AndroidInAppPurchaseManager.Reset ();
			AndroidNativeSettings.Reset ();
			SPFacebook.Reset ();
			if (Resetting != null) {
				Resetting ();
			}
		}

		/// <summary>Destroys the loaded scene and builds the named one whole: every object is set up
		/// first, then Awake and OnEnable run for all components in the order they were added.</summary>
		public static void LoadScene (string name) {
			foreach (GameObject root in _roots.ToArray ()) {
				DestroyNow (root);
			}
			_loading = true;
			try {
				_sceneBuilders [name] ();
			} finally {
				_loading = false;
			}
			loadedScene = name;
			foreach (Component component in _components.ToArray ()) {
				if (component.gameObject.activeInHierarchy) {
					Wake (component);
				}
			}
		}

		internal static void LoadSceneAtEndOfFrame (string name) {
			_pendingScene = name;
		}

		public static void RunFrame () {
			Time.Advance ();

			List<Action> actions = _nextFrame;
			_nextFrame = new List<Action> ();
			foreach (Action action in actions) {
				Guard (action);
			}

			bool startedAny = true;
			while (startedAny) {
				startedAny = false;
				foreach (Component component in _components.ToArray ()) {
					MonoBehaviour behaviour = component as MonoBehaviour;
					if (behaviour != null && !behaviour.started && behaviour.awoken && Runs (behaviour)) {
						behaviour.started = true;
						startedAny = true;
						Call (behaviour, "Start");
					}
				}
			}

			foreach (Component component in _components.ToArray ()) {
				MonoBehaviour behaviour = component as MonoBehaviour;
				if (behaviour != null && behaviour.started && Runs (behaviour)) {
					Call (behaviour, "Update");
				}
			}

			foreach (Timer timer in _timers.ToArray ()) {
				if (timer.due <= Time.time + 1e-4f && _timers.Contains (timer)) {
					if (timer.repeat < 0f) {
						_timers.Remove (timer);
					} else {
						timer.due += timer.repeat;
					}
					Call (timer.target, timer.method);
				}
			}

			foreach (IEnumerator routine in _coroutines.ToArray ()) {
				_coroutines.Remove (routine);
				Step (routine);
			}

			foreach (Component component in _components.ToArray ()) {
				MonoBehaviour behaviour = component as MonoBehaviour;
				if (behaviour != null && behaviour.started && Runs (behaviour)) {
					Call (behaviour, "LateUpdate");
				}
			}

			DG.Tweening.DOTween.Step (Time.deltaTime);

			foreach (Object obj in _destroyQueue.ToArray ()) {
				DestroyNow (obj);
			}
			_destroyQueue.Clear ();

			if (_pendingScene != null) {
				string scene = _pendingScene;
				_pendingScene = null;
				LoadScene (scene);
			}
			Input.Clear ();
		}

		/// <summary>The app quits as Unity's does: OnApplicationQuit to the scripts that have it, the prefs
		/// written to disk, then the host ends the run.</summary>
		public static void Quit () {
			SendToRunning ("OnApplicationQuit");
			PlayerPrefs.Save ();
			quitRequested = true;
		}

		/// <summary>The app goes to the background (true) or comes back (false).</summary>
		public static void SetPaused (bool paused) {
			SendToRunning ("OnApplicationPause", paused);
		}

		/// <summary>Calls the method on every awake component that runs, as Unity sends app events.</summary>
		static void SendToRunning (string method, params object[] args) {
			foreach (Component component in _components.ToArray ()) {
				MonoBehaviour behaviour = component as MonoBehaviour;
				if (behaviour != null && behaviour.awoken && Runs (behaviour)) {
					Call (behaviour, method, args);
				}
			}
		}

		static bool Runs (Behaviour behaviour) {
			return !behaviour.destroyed && !behaviour.gameObject.asset && behaviour.isActiveAndEnabled;
		}

		static void Guard (Action action) {
			try {
				action ();
			} catch (Exception e) {
				LogException (e);
			}
		}

		/// <summary>Calls a method by name on the component's class or its base classes, private ones
		/// too; an IEnumerator result runs as a coroutine. Exceptions are logged and the frame goes on.</summary>
		internal static void Call (Component component, string method, params object[] args) {
			MethodInfo info = Method (component.GetType (), method, args.Length);
			if (info == null) {
				return;
			}
			try {
				object result = info.Invoke (component, info.GetParameters ().Length == 0 ? null : args);
				IEnumerator routine = result as IEnumerator;
				if (routine != null) {
					Step (routine);
				}
			} catch (Exception e) {
				LogException (e);
			}
		}

		static MethodInfo Method (Type type, string name, int argCount) {
			string key = type.FullName + ":" + name + ":" + argCount;
			MethodInfo info;
			if (!_methods.TryGetValue (key, out info)) {
				for (Type t = type; t != null && info == null; t = t.BaseType) {
					info = t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault (m => m.Name == name && (m.GetParameters ().Length == argCount || m.GetParameters ().Length == 0));
				}
				_methods [key] = info;
			}
			return info;
		}

		/// <summary>
		/// Whatever the routine yields, it resumes one frame later, so WaitForSeconds and similar
		/// waits are not honoured, unlike Unity, which holds a coroutine until the wait is over.
		/// </summary>
		static void Step (IEnumerator routine) {
			try {
				if (routine.MoveNext ()) {
					_coroutines.Add (routine);
				}
			} catch (Exception e) {
				LogException (e);
			}
		}

		internal static void AddInvoke (MonoBehaviour target, string method, float time, float repeat) {
			_timers.Add (new Timer { target = target, method = method, due = Time.time + time, repeat = repeat });
		}

		internal static void CancelInvokes (MonoBehaviour target) {
			_timers.RemoveAll (t => t.target == (object)target);
		}

		internal static void Created (GameObject go) {
			_roots.Add (go);
		}

		internal static void Added (Component component) {
			Serialized (component);
			_components.Add (component);
			if (!_loading && !component.gameObject.asset && component.gameObject.activeInHierarchy) {
				Wake (component);
			}
		}

		/// <summary>Public string fields left null become "", public arrays and lists empty, as Unity's
		/// serializer leaves them.</summary>
		static void Serialized (Component component) {
			// Only public fields are filled here. Unity's serializer also fills private
			// [SerializeField] fields and fields of serializable class types, but those stay null
			// in this stub.
			foreach (FieldInfo field in component.GetType ().GetFields (BindingFlags.Instance | BindingFlags.Public)) {
				Type type = field.FieldType;
				if (field.GetValue (component) != null || field.IsInitOnly) {
					continue;
				}
				if (type == typeof(string)) {
					field.SetValue (component, string.Empty);
				} else if (type.IsArray) {
					field.SetValue (component, Array.CreateInstance (type.GetElementType (), 0));
				} else if (type.IsGenericType && type.GetGenericTypeDefinition () == typeof(List<>)) {
					field.SetValue (component, Activator.CreateInstance (type));
				}
			}
		}

		static void Wake (Component component) {
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (behaviour == null || behaviour.awoken || behaviour.destroyed || behaviour.gameObject.asset) {
				return;
			}
			behaviour.awoken = true;
			Call (behaviour, "Awake");
			if (behaviour.enabled && behaviour.gameObject.activeInHierarchy) {
				Call (behaviour, "OnEnable");
			}
		}

		internal static void EnabledChanged (Behaviour behaviour) {
			MonoBehaviour mono = behaviour as MonoBehaviour;
			if (mono == null || !mono.awoken || !mono.gameObject.activeInHierarchy || _loading) {
				return;
			}
			Call (mono, mono.enabled ? "OnEnable" : "OnDisable");
		}

		internal static void ActiveChanged (GameObject go, bool wasActive) {
			if (_loading || go.asset || wasActive == go.activeInHierarchy) {
				return;
			}
			foreach (GameObject member in Subtree (go)) {
				if (member.activeSelf || member == go) {
					foreach (Component component in member.components.ToArray ()) {
						MonoBehaviour behaviour = component as MonoBehaviour;
						if (behaviour == null || behaviour.destroyed) {
							continue;
						}
						if (go.activeInHierarchy) {
							if (!behaviour.awoken) {
								Wake (behaviour);
							} else if (behaviour.enabled) {
								Call (behaviour, "OnEnable");
							}
						} else if (behaviour.awoken && behaviour.enabled) {
							Call (behaviour, "OnDisable");
						}
					}
				}
			}
		}

		/// <summary>The object and its descendants whose own flags leave them active under it.</summary>
		static IEnumerable<GameObject> Subtree (GameObject go) {
			yield return go;
			foreach (Transform child in go.transform.children.ToArray ()) {
				if (child.gameObject.activeSelf) {
					foreach (GameObject member in Subtree (child.gameObject)) {
						yield return member;
					}
				}
			}
		}

		internal static void Reparented (GameObject go, bool wasActive) {
			Transform parent = go.transform.parent;
			if (parent == null) {
				if (!_roots.Contains (go)) {
					_roots.Add (go);
				}
			} else {
				_roots.Remove (go);
				if (parent.gameObject.asset && !go.asset) {
					foreach (GameObject member in AllOf (go)) {
						member.asset = true;
					}
				}
			}
			ActiveChanged (go, wasActive);
		}

		static IEnumerable<GameObject> AllOf (GameObject go) {
			yield return go;
			foreach (Transform child in go.transform.children.ToArray ()) {
				foreach (GameObject member in AllOf (child.gameObject)) {
					yield return member;
				}
			}
		}

		/// <summary>Keeps a registered prefab out of the scene: no Awake, Update or tweens, not found.</summary>
		internal static void MakeAsset (GameObject go) {
			_roots.Remove (go);
			foreach (GameObject member in AllOf (go)) {
				member.asset = true;
			}
		}

		internal static void Destroy (Object obj) {
			if ((object)obj != null && !_destroyQueue.Contains (obj)) {
				_destroyQueue.Add (obj);
			}
		}

		static void DestroyNow (Object obj) {
			if (obj.destroyed) {
				return;
			}
			GameObject go = obj as GameObject;
			if (go == null) {
				Component component = (Component)obj;
				if (component.gameObject.activeInHierarchy && component is MonoBehaviour && ((MonoBehaviour)component).enabled) {
					Call (component, "OnDisable");
				}
				component.destroyed = true;
				component.gameObject.components.Remove (component);
				_components.Remove (component);
				return;
			}
			if (go.activeInHierarchy) {
				go.SetActive (false);
			}
			DG.Tweening.DOTween.KillTweensOn (go);
			if (go.transform.parent != null) {
				go.transform.parent.children.Remove (go.transform);
			}
			_roots.Remove (go);
			foreach (GameObject member in AllOf (go).ToArray ()) {
				member.destroyed = true;
				foreach (Component component in member.components) {
					component.destroyed = true;
					_components.Remove (component);
					if (component is MonoBehaviour) {
						CancelInvokes ((MonoBehaviour)component);
					}
				}
			}
		}

		/// <summary>A deep copy named "name(Clone)": serialized fields are copied, references inside the
		/// copied hierarchy and persistent event listeners point at the copy. The copy joins the scene.</summary>
		internal static Object Instantiate (Object original) {
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object> ();
			bool wasLoading = _loading;
			_loading = true;
			GameObject copy;
			try {
				copy = CopyObject (source, null, map);
				copy.name = source.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in map.ToArray ()) {
					if (pair.Key is Component) {
						CopyFields (pair.Key, pair.Value, map);
					}
				}
			} finally {
				_loading = wasLoading;
			}
			if (!_loading && copy.activeInHierarchy) {
				foreach (GameObject member in Subtree (copy).ToArray ()) {
					foreach (Component component in member.components.ToArray ()) {
						Wake (component);
					}
				}
			}
			return original is GameObject ? (Object)copy : map [original];
		}

		static GameObject CopyObject (GameObject source, Transform parent, Dictionary<Object, Object> map) {
			GameObject copy = new GameObject (source.name);
			map [source] = copy;
			if (source.transform is RectTransform) {
				copy.AddComponent<RectTransform> ();
			}
			map [source.transform] = copy.transform;
			if (!source.activeSelf) {
				copy.SetActive (false);
			}
			if (parent != null) {
				copy.transform.SetParent (parent, false);
			}
			foreach (Component component in source.components.Skip (1)) {
				map [component] = copy.AddComponent (component.GetType ());
			}
			foreach (Transform child in source.transform.children) {
				CopyObject (child.gameObject, copy.transform, map);
			}
			return copy;
		}

		static void CopyFields (Object from, Object to, Dictionary<Object, Object> map) {
			for (Type type = from.GetType (); type != typeof(Component) && type != null; type = type.BaseType) {
				foreach (FieldInfo field in type.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!field.IsPublic && field.GetCustomAttribute<SerializeField> () == null) {
						continue;
					}
					object value;
					if (Copy (field.GetValue (from), field.FieldType, map, out value)) {
						field.SetValue (to, value);
					}
				}
			}
		}

		static bool Copy (object value, Type type, Dictionary<Object, Object> map, out object copy) {
			copy = value;
			if (value == null) {
				return typeof(Object).IsAssignableFrom (type) || type == typeof(string);
			}
			if (value is Object) {
				Object mapped;
				copy = map.TryGetValue ((Object)value, out mapped) ? mapped : value;
				return true;
			}
			if (value is UnityEngine.Events.UnityEventBase) {
				copy = ((UnityEngine.Events.UnityEventBase)value).CopyFor (map);
				return true;
			}
			if (type.IsValueType || value is string) {
				return true;
			}
			IList list = value as IList;
			Type element = type.IsArray ? type.GetElementType () : (type.IsGenericType ? type.GetGenericArguments () [0] : null);
			if (list != null && element != null && (element.IsValueType || element == typeof(string) || typeof(Object).IsAssignableFrom (element))) {
				IList result = type.IsArray ? (IList)Array.CreateInstance (element, list.Count) : (IList)Activator.CreateInstance (type);
				for (int i = 0; i < list.Count; i++) {
					object item;
					Copy (list [i], element, map, out item);
					if (type.IsArray) {
						result [i] = item;
					} else {
						result.Add (item);
					}
				}
				copy = result;
				return true;
			}
			// A field that holds an instance of a serializable class, or a list of them, is not
			// copied here, so the clone keeps its own value. Unity's Instantiate deep-copies such
			// fields.
			return false;
		}
	}

	public static class Time {
		/// <summary>
		/// The step is fixed at 1/30 s instead of measured as in Unity, so time is frameCount / 30.
		/// For example, frame 30 reads 1.0 and frame 45 reads 1.5.
		/// </summary>
		public static float deltaTime { get { return 1f / 30f; } }
		public static float time { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Advance () {
			frameCount++;
			time = frameCount * deltaTime;
		}

		internal static void Reset () {
			frameCount = 0;
			time = 0f;
		}
	}
}
