/*
 * Swipe warning popup that blurs the main camera and enables the overlay camera while shown, and
 * undoes both on Close. While active, Update forwards began touches to Game's noodle check and
 * marks Game as touched.
 */
using UnityEngine;
using DG.Tweening;

namespace Telvanex.A7
{
	public class SwipeWarn : CandyPopup 
	{
	 	public static SwipeWarn instance;

		public GameObject soupCanvas;
		public SpriteRenderer soupPlateSpriteRenderer;

		bool _wasTouched = false;

		void Start()
		{
			instance = this;

			soupCanvas = GameObject.Find("Swipe Warn Noodle Canvas");
			soupPlateSpriteRenderer = GameObject.Find("Swipe Warn Bowl").GetComponent<SpriteRenderer>();
		}

		void Update()
		{
			// After the frame with the first began touch, no more touches are forwarded until Show
			// clears the flag.
			if(_wasTouched == false)
			{
				Vector3 p = Vector3.zero;
				foreach(Touch t in Input.touches)
				{
					if(t.phase == TouchPhase.Began)
					{
						_wasTouched = true;
						p = t.position;
						Game.instance.wasTouched = true;
						Game.instance.CheckNoodleTouch(p);
					}
				}
			}
		}

		public override void Show()
		{
			base.Show();
			_wasTouched = false;
			Main.MainInstance().mainCameraBlur.enabled = true;
			Main.MainInstance().overlayCamera.enabled = true;
			base.gameObject.SetActive(true);
		}

        public override void Close()
        {
            base.Close();
            base.gameObject.SetActive(false);

			Main.MainInstance().mainCameraBlur.enabled = false;
			Main.MainInstance().overlayCamera.enabled = false;
        }

	}
}
