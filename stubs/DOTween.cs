// Stand-in for DOTween (DG.Tweening): a small tween engine on game time. The engine calls
// DOTween.Step once a frame; each playing tween waits its delay, takes its start value, fires
// OnPlay, eases to its end value and fires OnComplete. Tweens made in code die when complete;
// the scene's DOTweenAnimation tweens live on and are restarted by the scripts.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DG.Tweening {
	/// <summary>
	/// Every Tween reaches its target only through the getter and setter closures it is built with.
	/// Its constructor adds it to the one static list, and Step walks a copy of that list, so
	/// tweens killed or made inside callbacks do not disturb the loop. Shortcut extensions build a
	/// tween and Restart it at once, so it starts counting its delay on the next Step. Restart and
	/// Rewind raise a generation counter, which lets Advance tell that an OnPlay or OnComplete
	/// callback replayed the tween, so it stops before acting on stale state. A getter or setter
	/// that throws, or a destroyed target, kills the tween.
	/// </summary>
	public delegate void TweenCallback();

	/// <summary>
	/// Only these eases exist here; DG.Tweening.Ease also has Expo, Circ, Elastic, Bounce, Flash
	/// and other curves.
	/// </summary>
	public enum Ease {
		Unset,
		Linear,
		InSine,
		OutSine,
		InOutSine,
		InQuad,
		OutQuad,
		InOutQuad,
		InCubic,
		OutCubic,
		InOutCubic,
		InBack,
		OutBack,
		InOutBack
	}

	public enum DOTweenAnimationType {
		Move,
		LocalMove,
		Scale,
		Color,
		Fade
	}

	/// <summary>Up to four floats: a Vector3 (x, y, z), a Color (r, g, b, a) or one float (x).</summary>
	internal struct TweenValue {
		public float x, y, z, w;

		public TweenValue(float x, float y = 0f, float z = 0f, float w = 0f) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static TweenValue Of(Vector3 v) {
			return new TweenValue(v.x, v.y, v.z);
		}

		public static TweenValue Of(Color c) {
			return new TweenValue(c.r, c.g, c.b, c.a);
		}

		public Vector3 ToVector3() {
			return new Vector3(x, y, z);
		}

		public Color ToColor() {
			return new Color(x, y, z, w);
		}

		public static TweenValue operator +(TweenValue a, TweenValue b) {
			return new TweenValue(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w);
		}

		public static TweenValue Lerp(TweenValue a, TweenValue b, float t) {
			return new TweenValue(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
		}
	}

	/// <summary>
	/// One class holds every tween here, with no loops, time scale or pausing. DOTween splits
	/// tweens into Tweener and Sequence.
	/// </summary>
	public class Tween {
		public object id;

		internal UnityEngine.Object target;
		internal bool autoKill = true;
		internal bool playing;
		internal bool killed;

		readonly Func<TweenValue> _get;
		readonly Action<TweenValue> _set;
		TweenValue _given, _start, _end;
		bool _hasStart, _relative, _started;
		float _duration, _delay, _waited, _position;
		int _generation;
		Ease _ease = Ease.OutQuad;
		TweenCallback _onPlay, _onComplete;

		internal Tween(UnityEngine.Object target, Func<TweenValue> get, Action<TweenValue> set, TweenValue endValue, float duration) {
			this.target = target;
			_get = get;
			_set = set;
			_given = endValue;
			_duration = duration;
			DOTween.Add(this);
		}

		public Tween SetId(object id) {
			this.id = id;
			return this;
		}

		public Tween SetDelay(float delay) {
			_delay = delay;
			return this;
		}

		public Tween SetEase(Ease ease) {
			_ease = ease;
			return this;
		}

		public Tween SetRelative(bool isRelative = true) {
			_relative = isRelative;
			return this;
		}

		/// <summary>Jumps the target to the given value and tweens back to its current one.</summary>
		public Tween From() {
			if (killed || !Alive()) return this;
			TweenValue current;
			if (!TryGet(out current)) return this;
			_start = _relative ? current + _given : _given;
			_end = current;
			_hasStart = true;
			TrySet(_start);
			return this;
		}

		public Tween OnPlay(TweenCallback action) {
			_onPlay = action;
			return this;
		}

		/// <summary>Replaces the previous completion callback.</summary>
		public Tween OnComplete(TweenCallback action) {
			_onComplete = action;
			return this;
		}

		public Tween Restart(bool includeDelay = true) {
			return Replay(true, includeDelay ? 0f : _delay);
		}

		public Tween Rewind() {
			return Replay(false, 0f);
		}

		/// <summary>Back to the captured start value, time reset; playing again or stopped.</summary>
		Tween Replay(bool play, float waited) {
			if (killed || !Alive()) return this;
			_generation++;
			if (_hasStart && !TrySet(_start)) return this;
			_started = false;
			_position = 0f;
			_waited = waited;
			playing = play;
			return this;
		}

		/// <summary>Stops the tween for good, without OnComplete.</summary>
		public void Kill() {
			if (killed) return;
			killed = true;
			playing = false;
			DOTween.Remove(this);
		}

		internal bool running {
			get { return playing && !killed && (_started || _waited >= _delay); }
		}

		internal GameObject TargetObject() {
			Component c = target as Component;
			if ((object)c != null) return c.gameObject;
			return target as GameObject;
		}

		/// <summary>A null or destroyed target kills the tween quietly.</summary>
		bool Alive() {
			if (target == null) {
				Kill();
				return false;
			}
			return true;
		}

		bool TryGet(out TweenValue value) {
			try {
				value = _get();
				return true;
			} catch (Exception e) {
				Engine.LogException(e);
				value = default(TweenValue);
				Kill();
				return false;
			}
		}

		bool TrySet(TweenValue value) {
			try {
				_set(value);
				return true;
			} catch (Exception e) {
				Engine.LogException(e);
				Kill();
				return false;
			}
		}

		static void Call(TweenCallback callback) {
			if (callback == null) return;
			try {
				callback();
			} catch (Exception e) {
				Engine.LogException(e);
			}
		}

		internal void Advance(float deltaTime) {
			if (killed || !playing) return;
			if (!Alive()) return;
			if (!_started) {
				_waited += deltaTime;
				if (_waited < _delay) return;
				_position = _waited - _delay;
				_started = true;
				if (!_hasStart) {
					TweenValue current;
					if (!TryGet(out current)) return;
					_start = current;
					_end = _relative ? current + _given : _given;
					_hasStart = true;
				}
				int generation = _generation;
				Call(_onPlay);
				if (killed || !playing || generation != _generation) return;
				if (!Alive()) return;
			} else {
				_position += deltaTime;
			}
			if (_duration <= 0f || _position >= _duration) {
				if (!TrySet(_end)) return;
				playing = false;
				int generation = _generation;
				Call(_onComplete);
				if (autoKill && !killed && !(playing && generation != _generation)) Kill();
				return;
			}
			TrySet(TweenValue.Lerp(_start, _end, DOTween.Evaluate(_ease, _position / _duration)));
		}
	}

	public static class DOTween {
		static readonly List<Tween> _tweens = new List<Tween>();

		internal static void Add(Tween tween) {
			_tweens.Add(tween);
		}

		internal static void Remove(Tween tween) {
			_tweens.Remove(tween);
		}

		/// <summary>Restarts (with their delay) every live tween with this id.</summary>
		public static int Restart(object id) {
			int count = 0;
			foreach (Tween tween in TweensById(id)) {
				tween.Restart();
				count++;
			}
			return count;
		}

		public static int Rewind(object id) {
			int count = 0;
			foreach (Tween tween in TweensById(id)) {
				tween.Rewind();
				count++;
			}
			return count;
		}

		/// <summary>The live tweens with this id (an empty list when none).</summary>
		public static List<Tween> TweensById(object id) {
			List<Tween> found = new List<Tween>();
			foreach (Tween tween in _tweens) {
				if (!tween.killed && tween.id != null && tween.id.Equals(id)) found.Add(tween);
			}
			return found;
		}

		/// <summary>Called by the engine once a frame.</summary>
		internal static void Step(float deltaTime) {
			foreach (Tween tween in _tweens.ToArray()) {
				tween.Advance(deltaTime);
			}
		}

		/// <summary>Kills, without OnComplete, the tweens on this object and its children.</summary>
		internal static void KillTweensOn(GameObject go) {
			foreach (Tween tween in _tweens.ToArray()) {
				if (tween.killed) continue;
				if (tween.target == null) {
					tween.Kill();
					continue;
				}
				GameObject owner = tween.TargetObject();
				if ((object)owner == null) continue;
				for (Transform t = owner.transform; (object)t != null; t = t.parent) {
					if (ReferenceEquals(t.gameObject, go)) {
						tween.Kill();
						break;
					}
				}
			}
		}

		/// <summary>Tweens moving (past their delay): for the host's "until idle"; one still waiting its
		/// delay (the level summary's fade) leaves the screen to the player.</summary>
		internal static bool Playing() {
			foreach (Tween tween in _tweens) {
				if (tween.running) return true;
			}
			return false;
		}

		internal static void Reset() {
			_tweens.Clear();
		}

		internal static float Evaluate(Ease ease, float t) {
			const float s = 1.70158f;
			const float s2 = s * 1.525f;
			switch (ease) {
				case Ease.Linear:
					return t;
				case Ease.InSine:
					return 1f - (float)Math.Cos(t * Math.PI / 2);
				case Ease.OutSine:
					return (float)Math.Sin(t * Math.PI / 2);
				case Ease.InOutSine:
					return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
				case Ease.InQuad:
					return t * t;
				case Ease.InOutQuad:
					return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
				case Ease.InCubic:
					return t * t * t;
				case Ease.OutCubic:
					t -= 1f;
					return t * t * t + 1f;
				case Ease.InOutCubic:
					if (t < 0.5f) return 4f * t * t * t;
					t = 2f * t - 2f;
					return 0.5f * t * t * t + 1f;
				case Ease.InBack:
					return t * t * ((s + 1f) * t - s);
				case Ease.OutBack:
					t -= 1f;
					return t * t * ((s + 1f) * t + s) + 1f;
				case Ease.InOutBack:
					t *= 2f;
					if (t < 1f) return 0.5f * (t * t * ((s2 + 1f) * t - s2));
					t -= 2f;
					return 0.5f * (t * t * ((s2 + 1f) * t + s2) + 2f);
				default:
					// OutQuad, DOTween's default ease
					return t * (2f - t);
			}
		}
	}

	/// <summary>
	/// These shortcuts return a plain Tween, while DOTween's shortcuts return typed TweenerCore
	/// objects with their own options and setters.
	/// </summary>
	public static class ShortcutExtensions {
		public static Tween DOMove(this Transform target, Vector3 endValue, float duration) {
			return Play(new Tween(target, () => TweenValue.Of(target.position), v => target.position = v.ToVector3(), TweenValue.Of(endValue), duration));
		}

		public static Tween DOLocalMoveY(this Transform target, float endValue, float duration) {
			return Play(new Tween(target, () => new TweenValue(target.localPosition.y), v => {
				Vector3 p = target.localPosition;
				p.y = v.x;
				target.localPosition = p;
			}, new TweenValue(endValue), duration));
		}

		public static Tween DOScale(this Transform target, Vector3 endValue, float duration) {
			return Play(new Tween(target, () => TweenValue.Of(target.localScale), v => target.localScale = v.ToVector3(), TweenValue.Of(endValue), duration));
		}

		public static Tween DOScale(this Transform target, float endValue, float duration) {
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tween DOFade(this Text target, float endValue, float duration) {
			return Play(new Tween(target, () => new TweenValue(target.color.a), v => {
				Color c = target.color;
				c.a = v.x;
				target.color = c;
			}, new TweenValue(endValue), duration));
		}

		public static Tween DOFade(this SpriteRenderer target, float endValue, float duration) {
			return Play(new Tween(target, () => new TweenValue(target.color.a), v => {
				Color c = target.color;
				c.a = v.x;
				target.color = c;
			}, new TweenValue(endValue), duration));
		}

		static Tween Play(Tween tween) {
			tween.Restart();
			return tween;
		}
	}

	/// <summary>A tween set up on an object of the scene (the host fills the fields).</summary>
	public class DOTweenAnimation : MonoBehaviour {
		public string id;
		public DOTweenAnimationType animationType;
		public float duration;
		public float delay;
		public Ease easeType = Ease.OutQuad;
		public Vector3 endValueV3;
		public float endValueFloat;
		public Color endValueColor;
		public bool isRelative;
		public bool autoPlay;
		public bool isFrom;
		public UnityEvent onPlay = new UnityEvent();
		public UnityEvent onComplete = new UnityEvent();
		public Tween tween;

		void Awake() {
			tween = Make();
			tween.autoKill = false;
			tween.SetId(id).SetDelay(delay).SetEase(easeType).SetRelative(isRelative);
			tween.OnPlay(() => {
				if (onPlay != null) onPlay.Invoke();
			});
			tween.OnComplete(() => {
				if (onComplete != null) onComplete.Invoke();
			});
			if (isFrom) tween.From();
			if (autoPlay) tween.Restart();
		}

		Tween Make() {
			Transform t = transform;
			switch (animationType) {
				case DOTweenAnimationType.Move:
					return new Tween(t, () => TweenValue.Of(t.position), v => t.position = v.ToVector3(), TweenValue.Of(endValueV3), duration);
				case DOTweenAnimationType.LocalMove:
					return new Tween(t, () => TweenValue.Of(t.localPosition), v => t.localPosition = v.ToVector3(), TweenValue.Of(endValueV3), duration);
				case DOTweenAnimationType.Scale:
					return new Tween(t, () => TweenValue.Of(t.localScale), v => t.localScale = v.ToVector3(), TweenValue.Of(endValueV3), duration);
			}
			Graphic graphic = GetComponent<Graphic>();
			SpriteRenderer sprite = GetComponent<SpriteRenderer>();
			UnityEngine.Object target = graphic != null ? (UnityEngine.Object)graphic : sprite != null ? (UnityEngine.Object)sprite : this;
			Func<Color> getColor = () => {
				if (graphic != null) return graphic.color;
				if (sprite != null) return sprite.color;
				return endValueColor;
			};
			Action<Color> setColor = c => {
				if (graphic != null) graphic.color = c;
				else if (sprite != null) sprite.color = c;
			};
			if (animationType == DOTweenAnimationType.Color) {
				return new Tween(target, () => TweenValue.Of(getColor()), v => setColor(v.ToColor()), TweenValue.Of(endValueColor), duration);
			}
			return new Tween(target, () => new TweenValue(getColor().a), v => {
				Color c = getColor();
				c.a = v.x;
				setColor(c);
			}, new TweenValue(endValueFloat), duration);
		}
	}
}
