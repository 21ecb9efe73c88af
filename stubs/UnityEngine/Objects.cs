// Stand-in for the Unity engine (not Unity itself): objects, components and transforms, doing plainly
// what Unity does where the scripts depend on it (lifecycle, the children search, Find, Instantiate).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	[AttributeUsage (AttributeTargets.Field)]
	public class HideInInspector : Attribute {
	}

	[AttributeUsage (AttributeTargets.Field)]
	public class SerializeField : Attribute {
	}

	public class Object {
		string _name = string.Empty;
		internal bool destroyed;

		public virtual string name {
			get { return _name; }
			set { _name = value; }
		}

		public static bool operator == (Object x, Object y) {
			bool xNull = (object)x == null || x.destroyed;
			bool yNull = (object)y == null || y.destroyed;
			if (xNull || yNull) {
				return xNull && yNull;
			}
			return ReferenceEquals (x, y);
		}

		public static bool operator != (Object x, Object y) {
			return !(x == y);
		}

		public static implicit operator bool (Object exists) {
			return exists != null;
		}

		public override bool Equals (object other) {
			return other is Object ? this == (Object)other : (other == null && destroyed);
		}

		public override int GetHashCode () {
			return base.GetHashCode ();
		}

		public override string ToString () {
			return name;
		}

		public static Object Instantiate (Object original) {
			return Engine.Instantiate (original);
		}

		public static T Instantiate<T> (T original) where T : Object {
			return (T)Engine.Instantiate (original);
		}

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy (Object obj) {
			Engine.Destroy (obj);
		}
	}

	public class GameObject : Object {
		internal readonly List<Component> components = new List<Component> ();
		internal bool asset;
		bool _activeSelf = true;

		public GameObject () : this ("New Game Object") {
		}

		public GameObject (string name) {
			this.name = name;
			components.Add (new Transform ());
			components [0].gameObject = this;
			Engine.Created (this);
		}

		public Transform transform { get { return (Transform)components [0]; } }

		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy {
			get { return _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive (bool value) {
			if (value == _activeSelf) {
				return;
			}
			bool wasActive = activeInHierarchy;
			_activeSelf = value;
			Engine.ActiveChanged (this, wasActive);
		}

		public T AddComponent<T> () where T : Component {
			return (T)AddComponent (typeof(T));
		}

		public Component AddComponent (Type type) {
			if (type == typeof(RectTransform)) {
				if (!(transform is RectTransform)) {
					RectTransform rect = new RectTransform ();
					rect.CopyFrom (transform);
					rect.gameObject = this;
					components [0] = rect;
				}
				return transform;
			}
			Component component = (Component)Activator.CreateInstance (type, true);
			component.gameObject = this;
			components.Add (component);
			Engine.Added (component);
			return component;
		}

		public T GetComponent<T> () {
			return (T)(object)GetComponent (typeof(T));
		}

		public Component GetComponent (Type type) {
			foreach (Component component in components) {
				if (type.IsInstanceOfType (component) && !component.destroyed) {
					return component;
				}
			}
			return null;
		}

		public T[] GetComponents<T> () {
			return components.Where (c => c is T && !c.destroyed).Cast<T> ().ToArray ();
		}

		public T GetComponentInChildren<T> (bool includeInactive = false) {
			T[] found = GetComponentsInChildren<T> (includeInactive);
			return found.Length > 0 ? found [0] : default(T);
		}

		/// <summary>Searches this object, then its children depth first; an inactive child is skipped with
		/// its subtree unless includeInactive.</summary>
		public T[] GetComponentsInChildren<T> (bool includeInactive = false) {
			List<T> found = new List<T> ();
			// The object's own components are collected even when the object itself is inactive.
			// Unity leaves out components on an inactive object unless includeInactive is set.
			Collect (this, found, includeInactive);
			return found.ToArray ();
		}

		static void Collect<T> (GameObject go, List<T> found, bool includeInactive) {
			found.AddRange (go.GetComponents<T> ());
			foreach (Transform child in go.transform.children) {
				if (includeInactive || child.gameObject.activeSelf) {
					Collect (child.gameObject, found, includeInactive);
				}
			}
		}

		public void SendMessage (string methodName) {
			// If no component has the method, nothing happens. Unity's SendMessage, by default,
			// logs an error when there is no receiver.
			foreach (Component component in components.ToArray ()) {
				if (component is MonoBehaviour) {
					Engine.Call (component, methodName);
				}
			}
		}

		/// <summary>Active objects of the loaded scene only.</summary>
		public static GameObject Find (string name) {
			// Names are compared whole, so "a/b" only matches an object literally named that way.
			// Unity's Find reads a slash as a path through the hierarchy.
			foreach (GameObject root in Engine.SceneRoots ()) {
				GameObject found = Find (root, name);
				if (found != null) {
					return found;
				}
			}
			return null;
		}

		static GameObject Find (GameObject go, string name) {
			if (!go.activeSelf || go.destroyed) {
				return null;
			}
			if (go.name == name) {
				return go;
			}
			foreach (Transform child in go.transform.children) {
				GameObject found = Find (child.gameObject, name);
				if (found != null) {
					return found;
				}
			}
			return null;
		}
	}

	public class Component : Object {
		internal GameObject _gameObject;

		public GameObject gameObject {
			get { return _gameObject; }
			internal set { _gameObject = value; }
		}

		public Transform transform { get { return gameObject.transform; } }

		public override string name {
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T> () { return gameObject.GetComponent<T> (); }
		public Component GetComponent (Type type) { return gameObject.GetComponent (type); }
		public T[] GetComponents<T> () { return gameObject.GetComponents<T> (); }
		public T GetComponentInChildren<T> (bool includeInactive = false) { return gameObject.GetComponentInChildren<T> (includeInactive); }
		public T[] GetComponentsInChildren<T> (bool includeInactive = false) { return gameObject.GetComponentsInChildren<T> (includeInactive); }
	}

	public class Behaviour : Component {
		[SerializeField]
		bool m_Enabled = true;

		public bool enabled {
			get { return m_Enabled; }
			set {
				if (m_Enabled == value) {
					return;
				}
				m_Enabled = value;
				Engine.EnabledChanged (this);
			}
		}

		public bool isActiveAndEnabled { get { return m_Enabled && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;

		/// <summary>Calls the named method, public or not, after time seconds of game time.</summary>
		public void Invoke (string methodName, float time) {
			Engine.AddInvoke (this, methodName, time, -1f);
		}

		public void InvokeRepeating (string methodName, float time, float repeatRate) {
			Engine.AddInvoke (this, methodName, time, repeatRate);
		}

		public void CancelInvoke () {
			Engine.CancelInvokes (this);
		}
	}

	public class Transform : Component, IEnumerable {
		[SerializeField]
		Vector3 m_LocalPosition = Vector3.zero;
		[SerializeField]
		Quaternion m_LocalRotation = Quaternion.identity;
		[SerializeField]
		Vector3 m_LocalScale = Vector3.one;
		Transform _parent;
		internal readonly List<Transform> children = new List<Transform> ();

		internal void CopyFrom (Transform other) {
			m_LocalPosition = other.m_LocalPosition;
			m_LocalRotation = other.m_LocalRotation;
			m_LocalScale = other.m_LocalScale;
			_parent = other._parent;
			if (_parent != null) {
				_parent.children [_parent.children.IndexOf (other)] = this;
			}
			children.AddRange (other.children);
			foreach (Transform child in children) {
				child._parent = this;
			}
		}

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		public Quaternion rotation {
			get { return _parent == null ? m_LocalRotation : _parent.rotation * m_LocalRotation; }
		}

		public Vector3 lossyScale {
			get { return _parent == null ? m_LocalScale : Vector3.Scale (_parent.lossyScale, m_LocalScale); }
		}

		public Vector3 position {
			get { return _parent == null ? m_LocalPosition : _parent.TransformPoint (m_LocalPosition); }
			set { m_LocalPosition = _parent == null ? value : _parent.InverseTransformPoint (value); }
		}

		public Vector3 TransformPoint (Vector3 point) {
			return position + rotation * Vector3.Scale (lossyScale, point);
		}

		public Vector3 InverseTransformPoint (Vector3 point) {
			Vector3 scale = lossyScale;
			Vector3 local = Quaternion.Inverse (rotation) * (point - position);
			return new Vector3 (Divide (local.x, scale.x), Divide (local.y, scale.y), Divide (local.z, scale.z));
		}

		static float Divide (float value, float by) {
			return by == 0f ? 0f : value / by;
		}

		public Transform parent {
			get { return _parent; }
			set { SetParent (value, true); }
		}

		public int childCount { get { return children.Count; } }

		/// <summary>True for the parent itself too, as in Unity.</summary>
		public bool IsChildOf (Transform ancestor) {
			for (Transform t = this; t != null; t = t._parent) {
				if (t == ancestor) {
					return true;
				}
			}
			return false;
		}

		public Transform GetChild (int index) {
			return children [index];
		}

		/// <summary>With worldPositionStays the world position, rotation and scale are kept.</summary>
		public void SetParent (Transform newParent, bool worldPositionStays = true) {
			if (newParent == _parent) {
				return;
			}
			Vector3 worldPosition = position, worldScale = lossyScale;
			Quaternion worldRotation = rotation;
			bool wasActive = gameObject.activeInHierarchy;
			if (_parent != null) {
				_parent.children.Remove (this);
			}
			_parent = newParent;
			if (newParent != null) {
				newParent.children.Add (this);
			}
			if (worldPositionStays) {
				Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
				m_LocalRotation = newParent == null ? worldRotation : Quaternion.Inverse (newParent.rotation) * worldRotation;
				m_LocalScale = new Vector3 (Divide (worldScale.x, parentScale.x), Divide (worldScale.y, parentScale.y), Divide (worldScale.z, parentScale.z));
				position = worldPosition;
			}
			Engine.Reparented (gameObject, wasActive);
		}

		/// <summary>Walks a snapshot of the children, so the loop may change them.</summary>
		public IEnumerator GetEnumerator () {
			return children.ToArray ().GetEnumerator ();
		}
	}

	public class RectTransform : Transform {
		[SerializeField]
		Vector2 m_SizeDelta = new Vector2 (100f, 100f);
		[SerializeField]
		Vector2 m_Pivot = new Vector2 (0.5f, 0.5f);

		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
		public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }

		/// <summary>Local units, placed around the pivot.</summary>
		public Rect rect {
			// Width and height are always sizeDelta, since this stub has no anchors. In Unity the
			// size is sizeDelta plus the anchor span of the parent's rect.
			get { return new Rect (-m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y); }
		}
	}
}
