using System.Collections.Generic;
using UnityEngine;

namespace Telvanex.A7 {
	/// <summary>
	/// The swipe line drawn over the soup bowl ("Noodle" object), through the touched letters and
	/// the finger.
	/// </summary>
	public class Noodle : MonoBehaviour {
		LineRenderer Line () {
			LineRenderer line = GetComponent<LineRenderer> ();
			if (line == null) {
				line = gameObject.AddComponent<LineRenderer> ();
			}
			return line;
		}

		public void DrawNoodle (List<Vector3> points, float width, Color color) {
			LineRenderer line = Line ();
			line.positionCount = points.Count;
			line.SetPositions (points.ToArray ());
			line.startWidth = width;
			line.endWidth = width;
			line.startColor = color;
			line.endColor = color;
			line.enabled = true;
		}

		public void Clear () {
			LineRenderer line = GetComponent<LineRenderer> ();
			if (line != null) {
				line.positionCount = 0;
				line.enabled = false;
			}
		}
	}
}
