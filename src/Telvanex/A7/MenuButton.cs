using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using ZKWCryptoPlayerPrefs;

#pragma warning disable 0618

namespace Telvanex.A7
{
	/// <summary>
	/// Carries no behaviour; both Unity callbacks are empty.
	/// </summary>
	public class MenuButton : MonoBehaviour
	{
		// Use this for initialization
		void Start ()
		{
		}
	
		// Update is called once per frame
		void Update ()
		{
		}
	}
}
