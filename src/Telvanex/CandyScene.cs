/*
 * Slides scene roots on and off screen with DOTween and keeps shared navigation state on
 * CandyBase.instance: currentScene, a stack of scenes to return to, a parallel stack of
 * directions, and the previousWasCover flag. A cover slide-in pushes the scene beneath and hides
 * it when its tween ends. The cover's slide-out pops that scene back as current at once and
 * restores the flag. Every slide blocks interaction at its start.
 */
using UnityEngine;
using System;
using DG.Tweening;

namespace Telvanex
{
	//MAIN PURPOSE: A CandyScene is the root game object of a scene and flags a lot of information for the scene like where it's supposed to slide in etc
	public class CandyScene : MonoBehaviour
	{
		public delegate void CandySceneCovered ();

		public delegate void CandySceneUnCovered ();

		/// <summary>
		/// Raised when a cover finishes sliding in, after the scene beneath has been deactivated.
		/// </summary>
		public event CandySceneCovered SignalCandySceneCovered;

		/// <summary>
		/// Raised when a cover starts sliding out, right after the scene beneath is made current
		/// and active again.
		/// </summary>
		public event CandySceneUnCovered SignalCandySceneUnCovered;

		public static float slideDuration = 0.4f;

		public static Ease slideEaseType = Ease.OutBack;

		//Generally only used for transition between two scenes.
		private bool _isPrevious = false;
		//When a scene is covered by another scene, consider it not shown.
		public bool isShowing = false;
		/// <summary>
		/// Holds the global previousWasCover saved when this scene covered another; once SlideOut
		/// swaps it, true here marks this slide-out as a leaving cover.
		/// </summary>
		private bool _oldPreviousWasCover = false;
		//Track if the cover scene has started to slide away.
		private bool _coverSlideOutStarted = false;


		public virtual void SlideIn (CandySlideDirection direction, bool isCover = false, float slideDuration=-1,float delay = 0)
		{
			CandyBase.BlockInteraction ();

			gameObject.SetActive (true);

			// Visible world height and width; orthographicSize 5 on a 1920x1080 screen gives 10
			// and 1920*10/1080 ≈ 17.78.
			float orthoRealHeight = Camera.main.orthographicSize * 2;
			float orthoRealWidth = Screen.width*(orthoRealHeight/Screen.height);

			Vector3 slideToWhere = new Vector3 (0, 0, 0);

			// The scene starts one full screen away on the side opposite the direction and tweens
			// to 0 on that axis; with the numbers above, Up starts at y -10.
			switch (direction) {
			case CandySlideDirection.Up:
				transform.position = new Vector3(transform.position.x,-orthoRealHeight,transform.position.z);
				slideToWhere = new Vector3(transform.position.x,0,transform.position.z);
				break;
			case CandySlideDirection.Down:
				transform.position = new Vector3(transform.position.x,orthoRealHeight,transform.position.z);
				slideToWhere = new Vector3(transform.position.x,0,transform.position.z);
				break;
			case CandySlideDirection.Left:
				transform.position = new Vector3(orthoRealWidth,transform.position.y,transform.position.z);
				slideToWhere = new Vector3(0,transform.position.y,transform.position.z);
				break;
			case CandySlideDirection.Right:
				transform.position = new Vector3(-orthoRealWidth,transform.position.y,transform.position.z);
				slideToWhere = new Vector3(0,transform.position.y,transform.position.z);
				break;
			}

			transform.DOMove (slideToWhere, slideDuration == -1 ? CandyScene.slideDuration : slideDuration).SetEase (slideEaseType).SetDelay (delay)
				.OnPlay (()=>{HandleSlideInStarted();})
				.OnComplete (()=>{HandleSlideInCompleted();});

			Debug.Log ("PREVIOUS STACK 1: " + CandyBase.instance.previousSceneStack.Count);
			Debug.Log ("DIRECTION STACK 1: " + CandyBase.instance.previousRevealDirectionStack.Count);

			// The covered scene stays stacked until this scene slides out; its direction is pushed
			// too so both stacks keep the same depth, and the prior flag is saved for SlideOut to
			// restore.
			if (isCover) {
				CandyBase.instance.previousSceneStack.Push (CandyBase.instance.currentScene);

				CandyBase.instance.currentScene.isShowing = false;

				_oldPreviousWasCover = CandyBase.instance.previousWasCover;
				CandyBase.instance.previousWasCover = true;
				
				CandyBase.instance.previousRevealDirectionStack.Push (direction);

				CandyBase.instance.HideBanner ();
			}

			Debug.Log ("PREVIOUS STACK 2: " + CandyBase.instance.previousSceneStack.Count);
			Debug.Log ("DIRECTION STACK 2: " + CandyBase.instance.previousRevealDirectionStack.Count);

		}

		public virtual void HandleSlideInStarted ()
		{
			CandyBase.DebugLog ("SlideInStarted");

			//PREVENT MEMORY LEAK WHEN IN-BETWEEN SLIDEIN STARTS AS WELL AS ENDS
			if (CandyBase.instance.previousSceneStack.Count > 0 && CandyBase.instance.previousSceneStack.Peek () == this) {
				CandyBase.instance.previousSceneStack.Pop ();
				CandyBase.instance.previousRevealDirectionStack.Pop();
			}
		}

		public virtual void HandleSlideInCompleted ()
		{
			CandyBase.DebugLog ("SlideInCompleted");

			// Skipped once SlideOut has begun on this scene, since that already popped and
			// reactivated the scene beneath.
			if (CandyBase.instance.previousWasCover && !_coverSlideOutStarted) {
				CandyBase.instance.previousSceneStack.Peek ().gameObject.SetActive (false);
				if (SignalCandySceneCovered != null)
					SignalCandySceneCovered ();
			}
			
			CandyBase.instance.currentScene = this;

			CandyBase.UnblockInteraction ();

			isShowing = true;

		}

		public virtual void SlideOut (CandySlideDirection direction, bool isPrevious = false, float slideDuration = -1,float delay = 0)
		{
			CandyBase.BlockInteraction ();

			_isPrevious = isPrevious;

			// Tells a still-running slide-in not to hide the scene beneath.
			_coverSlideOutStarted = true;

			float orthoRealHeight = Camera.main.orthographicSize * 2;
			float orthoRealWidth = Screen.width * (orthoRealHeight / Screen.height);

			Vector3 slideToWhere = new Vector3 (0, 0, 0);

			switch (direction) {
			case CandySlideDirection.Up:
				slideToWhere = new Vector3 (transform.position.x, orthoRealHeight, transform.position.z);
				break;
			case CandySlideDirection.Down:
				slideToWhere = new Vector3 (transform.position.x, -orthoRealHeight, transform.position.z);
				break;
			case CandySlideDirection.Left:
				slideToWhere = new Vector3 (-orthoRealWidth, transform.position.y, transform.position.z);
				break;
			case CandySlideDirection.Right:
				slideToWhere = new Vector3 (orthoRealWidth, transform.position.y, transform.position.z);
				break;
			}




			transform.DOMove (slideToWhere, slideDuration == -1 ? CandyScene.slideDuration : slideDuration).SetEase (slideEaseType).SetDelay (delay)
						.OnPlay (()=>{HandleSlideOutStarted();})
						.OnComplete (()=>{HandleSlideOutCompleted();});

			
			// Only the direction is pushed now; the scene itself is pushed when the tween
			// completes.
			if (_isPrevious) {
				CandyBase.instance.previousRevealDirectionStack.Push(direction);
			}

			Debug.Log ("PREVIOUS STACK 3: " + CandyBase.instance.previousSceneStack.Count);
			Debug.Log ("DIRECTION STACK 3: " + CandyBase.instance.previousRevealDirectionStack.Count);

			if (CandyBase.instance.previousWasCover) {
				//current scene should point to the new scene yet to come
				CandyBase.instance.currentScene = CandyBase.instance.previousSceneStack.Pop ();

				CandyBase.instance.currentScene.gameObject.SetActive (true);

				// Swap: the global flag returns to its value from before this cover, and true
				// lands in _oldPreviousWasCover so HandleSlideOutCompleted knows a cover left.
				bool tempPreviousWasCover = _oldPreviousWasCover;
				_oldPreviousWasCover = CandyBase.instance.previousWasCover;
				CandyBase.instance.previousWasCover = tempPreviousWasCover;

				if (SignalCandySceneUnCovered != null)
					SignalCandySceneUnCovered ();
			}

			Debug.Log ("PREVIOUS STACK 4: " + CandyBase.instance.previousSceneStack.Count);
			Debug.Log ("DIRECTION STACK 4: " + CandyBase.instance.previousRevealDirectionStack.Count);

		}

		public virtual void HandleSlideOutStarted ()
		{
			CandyBase.DebugLog ("SlideOutStarted");
		}

		public virtual void HandleSlideOutCompleted ()
		{
			CandyBase.DebugLog ("SlideOutCompleted");

			if (_isPrevious) {
				CandyBase.instance.previousSceneStack.Push (this);
			}

			isShowing = false;

			gameObject.SetActive (false);

			// For an ordinary slide-out this is false and interaction stays blocked until the
			// incoming scene's slide-in completes.
			if (_oldPreviousWasCover) {
				//PREVIOUS REVEAL DIRECTION SHOULD BE POPPED HERE SINCE WE ARE UNCOVERING THIS SCENE
				CandyBase.instance.previousRevealDirectionStack.Pop ();
				CandyBase.instance.currentScene.isShowing = true;
				CandyBase.UnblockInteraction ();
				CandyBase.instance.ShowBanner ();
			}

			// Reset so a later slide-in of this scene can hide its covered scene again, and a
			// later ordinary slide-out is not taken for a leaving cover.
			_coverSlideOutStarted = false;
			_oldPreviousWasCover = false;
		}



	}


}
