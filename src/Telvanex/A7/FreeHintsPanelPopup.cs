/*
 * Popup that offers a free hint for a rewarded video: Show and Close toggle the panel with sounds,
 * and FreeHint closes it, stores the UTC time of the request in encrypted prefs, then asks Main to
 * present the video.
 */
using Telvanex;
using DG.Tweening;
using UnityEngine;
using ZKWCryptoPlayerPrefs;

namespace Telvanex.A7
{
	public class FreeHintsPanelPopup : CandyPopup
	{
		public static FreeHintsPanelPopup instance;

		public bool started = false;

		public CandyAdVendor nextRewardedVideoVendor;

		void Start ()
		{
			instance = this;
		}

		void Update ()
		{

		}

		public override void Show ()
		{
			// Opening is ignored while interaction is blocked, such as during a scene slide.
			if (CandyBase.IsInteractionBlocked ())
				return;
			
			base.Show ();
			
			gameObject.SetActive (true);

			((Main)CandyBase.instance).PlaySoundEffect (Resources.Load <AudioClip>("Sounds/a7_sndPanelOpen"));

			GameObject.Find ("Free Hints Overlay").GetComponent<DOTweenAnimation> ().tween.Restart (true);

		}

		public override void Close ()
		{
			base.Close ();

			((Main)CandyBase.instance).PlaySoundEffect (Resources.Load <AudioClip>("Sounds/a7_sndPanelCloseButton"));

			gameObject.SetActive (false);
		}


		public void FreeHint ()
		{	
			Close ();
			// The timestamp is saved and flushed before the video is requested.
			CryptoPlayerPrefs.SetString ("lastRewardedTimeStamp", System.DateTime.UtcNow.ToString ());
			CryptoPlayerPrefs.Save ();
			Main.MainInstance().PresentRewardedVideo();

		}

	}

}
