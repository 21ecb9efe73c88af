/*
 * Plays the attached AudioSource on request, but only when sound effects are on.
 */
using UnityEngine;
using DG.Tweening;

namespace Telvanex.A7
{
	public class Superlative : MonoBehaviour 
	{
		void Start()
		{
		
		}

		void Update()
		{
		
		}

		public void PlayAudio()
		{
			if(((Main)CandyBase.instance).soundEffectsOn)
			{
				GetComponent<AudioSource>().Play();
			}
		}

	}
}
