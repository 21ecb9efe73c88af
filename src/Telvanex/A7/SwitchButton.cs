/*
 * Toggle switch whose Start finds its color tweens by id, and whose InitState sets the visuals to
 * on or off without animating. ToggleSwitch flips switchState, plays the matching color tween,
 * raises SignalSwitchToggled with the new state and plays a click sound. InitState does neither,
 * so listeners hear only user toggles.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Telvanex.A7
{
	public class SwitchButton : MonoBehaviour
	{
		public delegate void SwitchToggled(bool state);
    	public event SwitchToggled SignalSwitchToggled;

		public bool switchState = false;

		DOTweenAnimation _switchOn;
		DOTweenAnimation _switchOff;

		/// <summary>
		/// Matches tweens by their id strings; InitState and ToggleSwitch read both fields.
		/// </summary>
		void Start () 
		{
			foreach(DOTweenAnimation tween in GetComponents<DOTweenAnimation>())
			{
				if(tween.tween.id.Equals("SWITCH_TO_ON_COLOR"))
				{
					_switchOn = tween;
				}
				else if(tween.tween.id.Equals("SWITCH_TO_OFF_COLOR"))
				{
					_switchOff = tween;
				}
			}
		}

		void Update () 
		{
		
		}

		/// <summary>
		/// When on, InnerBG shrinks to zero scale and other RectTransforms jump to the end position
		/// of their SWITCH_BUTTON_TO_ON tween; when off, InnerBG returns to unit scale and the
		/// TO_OFF end position is used.
		/// </summary>
		public void InitState(bool state)
		{
			switchState = state;
			if(state)
			{
				gameObject.GetComponent<Image>().color = _switchOn.endValueColor;
				foreach(RectTransform slider in gameObject.GetComponentsInChildren<RectTransform>())
				{
					if(slider.gameObject.name.Equals("InnerBG"))
					{
						slider.localScale = new Vector3(0, 0, 0);
					}
					else
					{
						foreach(DOTweenAnimation tween in slider.GetComponents<DOTweenAnimation>())
						{
							if(tween.tween.id.Equals("SWITCH_BUTTON_TO_ON"))
							{
								slider.localPosition = tween.endValueV3;
							}
						}
					}
				}
			}
			else
			{
				gameObject.GetComponent<Image>().color = _switchOff.endValueColor;
				foreach(RectTransform slider in gameObject.GetComponentsInChildren<RectTransform>())
				{
					if(slider.gameObject.name.Equals("InnerBG"))
					{
						slider.localScale = new Vector3(1, 1, 1);
					}
					else
					{
						foreach(DOTweenAnimation tween in slider.GetComponents<DOTweenAnimation>())
						{
							if(tween.tween.id.Equals("SWITCH_BUTTON_TO_OFF"))
							{
								slider.localPosition = tween.endValueV3;
							}
						}
					}
				}
			}
		}

		public void ToggleSwitch()
		{
			switchState = !switchState;
			if(switchState)
			{
				_switchOn.tween.Restart(true);
			}
			else
			{
				_switchOff.tween.Restart(true);
			}

			// The null check skips the raise when nobody has subscribed.
			if (SignalSwitchToggled != null) 
			{
           	 	SignalSwitchToggled(switchState);
        	}

			((Main)CandyBase.instance).PlaySoundEffect(Resources.Load<AudioClip>("Sounds/a7_sndPanelCloseButton"));
		}

	}
}
