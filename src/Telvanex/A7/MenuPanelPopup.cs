/*
 * In-game menu popup. Show does nothing while interaction is blocked; otherwise it logs a launch
 * event, activates the panel, plays the open sound and restarts the overlay tween. Each navigation
 * action closes the menu and its sound first, then opens the home, settings, instructions or store
 * screen through that screen's static instance.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ZKWCryptoPlayerPrefs;

#pragma warning disable 0618

namespace Telvanex.A7
{
	public class MenuPanelPopup : CandyPopup
	{
		public static MenuPanelPopup instance;

		public MenuPanelPopup()
		{
		}

		// Use this for initialization
		void Start ()
		{
			instance = this;
		}
	
		// Update is called once per frame
		void Update ()
		{
		}
	
		override public void Show()
		{
			if (CandyBase.IsInteractionBlocked()) {
				return;
			}
		
			CandyBase.LogFlurryEvent("Menu - Launched");
		
			base.Show ();
			gameObject.SetActive(true);

			Main.MainInstance().PlaySoundEffect(Resources.Load<AudioClip>("Sounds/a7_sndPanelOpen"));

			// The overlay is looked up by name on every Show, so a scene object called "Menu
			// Overlay" carrying a DOTweenAnimation must exist.
			DOTweenAnimation menu_overlay_tween = GameObject.Find("Menu Overlay").GetComponent<DOTweenAnimation>();
			menu_overlay_tween.tween.Restart ();
		
		}
		
		override public void Close()
		{			
			base.Close();
			
			Main.MainInstance().PlaySoundEffect(Resources.Load<AudioClip>("Sounds/a7_sndPanelCloseButton"));
			
			gameObject.SetActive(false);
		}
		
		public void GoHome()
		{
			Close ();
			Game.instance.GoHome ();			
		}

		public void ShowSettings()
		{
			Close ();
			SettingsPanelPopup.instance.Show ();
		}

		public void ShowInstructions()
		{
			Close ();
			Home.instance.ShowInstructions ();
		}
		
		public void ShowStore()
		{
			Close ();
			StorePanelPopup.instance.Show ();
		}
	}
}
