using UnityEngine;
using DG.Tweening;

namespace Telvanex.A7 {
	/// <summary>
	/// One letter in the soup bowl (prefab "Prefabs/SoupNoodle", which also holds the letter's
	/// Text). A swipe over it adds the letter to the word being spelled; a stir pops it out and
	/// back in at a new place.
	/// </summary>
	public class SoupNoodle : MonoBehaviour {
		public int letterOrder;
		public bool touched;
		public Quaternion nextRotation;

		const float _popDuration = 0.2f;

		/// <summary>
		/// The letter counts as touched when the screen point falls inside its rect in world
		/// space: the RectTransform's rect around the pivot, scaled by lossyScale and placed at
		/// the world position. Rotation is ignored.
		/// </summary>
		public void CheckTouched (Vector3 screenPosition) {
			Vector3 point = Camera.main.ScreenToWorldPoint (screenPosition);
			Rect rect = GetComponent<RectTransform> ().rect;
			Vector3 scale = transform.lossyScale;
			Vector3 center = transform.position;

			float x1 = center.x + rect.xMin * scale.x;
			float x2 = center.x + rect.xMax * scale.x;
			float y1 = center.y + rect.yMin * scale.y;
			float y2 = center.y + rect.yMax * scale.y;
			if (point.x < Mathf.Min (x1, x2) || point.x > Mathf.Max (x1, x2) || point.y < Mathf.Min (y1, y2) || point.y > Mathf.Max (y1, y2)) {
				return;
			}

			touched = true;
			Game.instance.currentWord = Game.instance.currentWord + GetComponent<UnityEngine.UI.Text> ().text;
			Game.instance.bezierPoints.Add (transform.position);

			AudioClip[] sounds = Game.instance.sinkLetterSounds;
			if (sounds != null && sounds.Length > 0) {
				Main.MainInstance ().PlaySoundEffect (sounds [Random.Range (0, sounds.Length)]);
			}
		}

		/// <summary>
		/// Shrinks to nothing, jumps to the new local position with nextRotation, grows back to
		/// the scale it had, then takes one off Game's stir count (zero releases the Stir button).
		/// </summary>
		public void StirAndPopToPosition (Vector3 localPosition) {
			Vector3 scale = transform.localScale;
			transform.DOScale (Vector3.zero, _popDuration).SetEase (Ease.InBack).OnComplete (() => {
				transform.localPosition = localPosition;
				transform.localRotation = nextRotation;
				transform.DOScale (scale, _popDuration).SetEase (Ease.OutBack).OnComplete (() => {
					Game.instance.stirPopCount--;
				});
			});
		}
	}
}
