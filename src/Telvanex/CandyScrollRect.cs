/*
 * ScrollRect that tracks drags: a drag start sets isDragging, clears isSnapping and saves the
 * normalized position, and a drag end clears isDragging.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Telvanex
{
	public class CandyScrollRect : ScrollRect
	{
		public bool isDragging = false;
		public bool isSnapping = false;
		public Vector2 positionBeforeDragging;

		public override void OnBeginDrag (PointerEventData eventData)
		{
			base.OnBeginDrag (eventData);

			isDragging = true;
			isSnapping = false;
			positionBeforeDragging = normalizedPosition;
		}

		public override void OnEndDrag (PointerEventData eventData)
		{
			base.OnEndDrag (eventData);

			isDragging = false;


		}

	}
}
