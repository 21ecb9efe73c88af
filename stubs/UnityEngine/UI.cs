// Stand-in for the Unity engine's UI and events (not Unity itself): texts, images, buttons, scroll views and
// the event types, doing plainly what Unity's do; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events {
	public delegate void UnityAction ();
	public delegate void UnityAction<T0> (T0 arg0);

	/// <summary>Persistent listeners are the scene's (a target and a method name, with an optional fixed
	/// argument); Instantiate copies them, pointed at the copy. Runtime listeners are not copied.</summary>
	public abstract class UnityEventBase {
		class PersistentCall {
			public Object target;
			public string method;
			public object[] arguments;
		}

		List<PersistentCall> _persistent = new List<PersistentCall> ();

		public void AddPersistentListener (Object target, string methodName, params object[] arguments) {
			_persistent.Add (new PersistentCall { target = target, method = methodName, arguments = arguments });
		}

		public int GetPersistentEventCount () {
			return _persistent.Count;
		}

		internal UnityEventBase CopyFor (Dictionary<Object, Object> map) {
			UnityEventBase copy = (UnityEventBase)Activator.CreateInstance (GetType ());
			foreach (PersistentCall call in _persistent) {
				Object target;
				copy._persistent.Add (new PersistentCall { target = map.TryGetValue (call.target, out target) ? target : call.target, method = call.method, arguments = call.arguments });
			}
			return copy;
		}

		protected void InvokeAll (Delegate[] runtime, params object[] eventArguments) {
			foreach (PersistentCall call in _persistent.ToArray ()) {
				if (call.target != null) {
					Engine.Call ((Component)call.target, call.method, call.arguments.Length > 0 ? call.arguments : eventArguments);
				}
			}
			foreach (Delegate listener in runtime) {
				try {
					listener.DynamicInvoke (eventArguments);
				} catch (Exception e) {
					Engine.LogException (e);
				}
			}
		}
	}

	public class UnityEvent : UnityEventBase {
		readonly List<UnityAction> _listeners = new List<UnityAction> ();

		public void AddListener (UnityAction call) { _listeners.Add (call); }
		public void RemoveListener (UnityAction call) { _listeners.Remove (call); }
		public void RemoveAllListeners () { _listeners.Clear (); }

		public void Invoke () {
			InvokeAll (_listeners.ToArray ());
		}
	}

	public class UnityEvent<T0> : UnityEventBase {
		readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>> ();

		public void AddListener (UnityAction<T0> call) { _listeners.Add (call); }
		public void RemoveListener (UnityAction<T0> call) { _listeners.Remove (call); }

		public void Invoke (T0 arg0) {
			InvokeAll (_listeners.ToArray (), arg0);
		}
	}
}

namespace UnityEngine.EventSystems {
	public class EventSystem : MonoBehaviour {
		public int pixelDragThreshold = 10;
	}

	public class BaseEventData {
		public BaseEventData (EventSystem eventSystem) {
		}
	}

	public class PointerEventData : BaseEventData {
		public PointerEventData (EventSystem eventSystem) : base (eventSystem) {
		}

		public Vector2 position { get; set; }
	}

	public enum EventTriggerType { PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4 }

	/// <summary>The scene's pointer listeners on an object.</summary>
	public class EventTrigger : MonoBehaviour {
		public class TriggerEvent : UnityEngine.Events.UnityEvent<BaseEventData> {
		}

		public class Entry {
			public EventTriggerType eventID;
			public TriggerEvent callback = new TriggerEvent ();
		}

		public List<Entry> triggers = new List<Entry> ();

		/// <summary>
		/// Only pointer down and pointer up are sent to entries, where Unity's EventTrigger also
		/// handles enter, exit, click, drag and other events.
		/// </summary>
		public void OnPointerDown (PointerEventData eventData) { Execute (EventTriggerType.PointerDown, eventData); }
		public void OnPointerUp (PointerEventData eventData) { Execute (EventTriggerType.PointerUp, eventData); }

		void Execute (EventTriggerType type, BaseEventData eventData) {
			foreach (Entry entry in triggers.Where (e => e.eventID == type).ToArray ()) {
				entry.callback.Invoke (eventData);
			}
		}
	}
}

namespace UnityEngine.UI {
	using UnityEngine.Events;

	public class Graphic : MonoBehaviour {
		public Color color = Color.white;
	}

	public class Text : Graphic {
		[SerializeField]
		string m_Text = string.Empty;
		public Font font;
		public int fontSize = 14;

		public string text {
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}
	}

	public class Image : Graphic {
		public Sprite sprite;
	}

	public struct ColorBlock {
		public Color normalColor, highlightedColor, pressedColor, disabledColor;
		public float colorMultiplier, fadeDuration;
	}

	public class Selectable : MonoBehaviour {
		public bool interactable = true;
		public ColorBlock colors;

		/// <summary>
		/// Reads only the field, where Unity also requires the enclosing canvas groups to allow
		/// interaction.
		/// </summary>
		public bool IsInteractable () {
			return interactable;
		}
	}

	public class Button : Selectable {
		public class ButtonClickedEvent : UnityEvent {
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent ();
	}

	/// <summary>Content moves by velocity when not dragged, slowed by decelerationRate each second, kept
	/// within the view; onValueChanged is raised with the normalized position whenever it moved.</summary>
	public class ScrollRect : MonoBehaviour {
		public class ScrollRectEvent : UnityEvent<Vector2> {
		}

		public RectTransform content;
		public bool horizontal = true, vertical = true, inertia = true;
		public float decelerationRate = 0.135f;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent ();

		bool _dragging, _hasPrevious;
		Vector3 _previous;

		public Vector2 velocity { get; set; }

		RectTransform view { get { return (RectTransform)transform; } }

		float Range (int axis) {
			return axis == 0 ? content.rect.width - view.rect.width : content.rect.height - view.rect.height;
		}

		/// <summary>0 at the left and the bottom, 1 at the right and the top.</summary>
		float Offset (int axis) {
			if (axis == 0) {
				return view.rect.xMin - (content.localPosition.x + content.rect.xMin);
			}
			return Range (1) - ((content.localPosition.y + content.rect.yMax) - view.rect.yMax);
		}

		public Vector2 normalizedPosition {
			get { return new Vector2 (Range (0) > 0f ? Offset (0) / Range (0) : 0f, Range (1) > 0f ? Offset (1) / Range (1) : 0f); }
			set {
				Vector3 p = content.localPosition;
				if (horizontal && Range (0) > 0f) {
					p.x -= value.x * Range (0) - Offset (0);
				}
				if (vertical && Range (1) > 0f) {
					p.y -= value.y * Range (1) - Offset (1);
				}
				content.localPosition = p;
			}
		}

		public void StopMovement () {
			velocity = Vector2.zero;
		}

		public virtual void OnBeginDrag (PointerEventData eventData) {
			_dragging = true;
			velocity = Vector2.zero;
		}

		public virtual void OnEndDrag (PointerEventData eventData) {
			_dragging = false;
		}

		/// <summary>
		/// Content past an edge is snapped straight back and its velocity on that axis is zeroed,
		/// where Unity's default elastic movement springs it back over time.
		/// </summary>
		protected virtual void LateUpdate () {
			if (content == null) {
				return;
			}
			float dt = Time.deltaTime;
			if (!_dragging && inertia && velocity != Vector2.zero) {
				content.localPosition = content.localPosition + (Vector3)(velocity * dt);
				velocity = velocity * Mathf.Pow (decelerationRate, dt);
				if (Mathf.Abs (velocity.x) < 1f && Mathf.Abs (velocity.y) < 1f) {
					velocity = Vector2.zero;
				}
			}
			if (!_dragging) {
				Vector2 n = normalizedPosition;
				Vector2 clamped = new Vector2 (Mathf.Clamp01 (n.x), Mathf.Clamp01 (n.y));
				if (clamped != n) {
					normalizedPosition = clamped;
					velocity = new Vector2 (clamped.x != n.x ? 0f : velocity.x, clamped.y != n.y ? 0f : velocity.y);
				}
			}
			if (_hasPrevious && content.localPosition != _previous) {
				onValueChanged.Invoke (normalizedPosition);
			}
			_previous = content.localPosition;
			_hasPrevious = true;
		}
	}
}
