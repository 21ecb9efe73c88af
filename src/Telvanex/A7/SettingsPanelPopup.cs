/*
 * Settings popup with sound effects, music and voice switches, plus a feedback mail link. The
 * first Show finds the SwitchButton children by name, subscribes a handler to each and seeds it
 * from Main's current flags. Later calls skip that step, so no handler is added twice. Each
 * handler writes its flag to Main and saves it to CryptoPlayerPrefs as 1 or 0.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ZKWCryptoPlayerPrefs;

#pragma warning disable 0618

namespace Telvanex.A7
{
	public class SettingsPanelPopup : CandyPopup
	{
		public static SettingsPanelPopup instance;
		private bool _switchesInitted;

		public SettingsPanelPopup()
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
			if (!_switchesInitted) {
				_switchesInitted = true;

				SwitchButton[] switches = GetComponentsInChildren<SwitchButton>();
				foreach(SwitchButton button in switches){
					if(button.gameObject.name.Equals("Sound Effects Switch")){
						button.SignalSwitchToggled += EffectsToggled;
						button.InitState(Main.MainInstance().soundEffectsOn);
					} else if(button.gameObject.name.Equals("Music Switch")){
						button.SignalSwitchToggled += MusicToggled;
						button.InitState(Main.MainInstance().musicOn);
					} else if(button.gameObject.name.Equals("Voice Switch")){
						button.SignalSwitchToggled += VoiceToggled;
						button.InitState(Main.MainInstance().voiceEffectsOn);
					}
				}
			}

			CandyBase.LogFlurryEvent("Settings - Launched");
			
			base.Show ();
			gameObject.SetActive(true);
			
			Main.MainInstance().PlaySoundEffect(Resources.Load<AudioClip>("Sounds/a7_sndPanelOpen"));
			
			// The overlay is found by name on every Show, and its tween restarts each time the
			// panel opens.
			Tween settings_overlay_tween = GameObject.Find("Settings Overlay").GetComponent<DOTweenAnimation>().tween;
			settings_overlay_tween.Restart ();
		}
		
		override public void Close()
		{			
			base.Close();
			
			Main.MainInstance().PlaySoundEffect(Resources.Load<AudioClip>("Sounds/a7_sndPanelCloseButton"));

			gameObject.SetActive(false);
		}

		private void EffectsToggled(bool state){
			Main.MainInstance ().soundEffectsOn = state;
			
			CryptoPlayerPrefs.SetInt ("soundEffectsOn", state ? 1 : 0);
			CryptoPlayerPrefs.Save ();
		}

		private void MusicToggled(bool state){
			// Only the music switch also calls ToggleMusic, and it does so before the flag is
			// stored.
			Main.MainInstance ().ToggleMusic(state);

			Main.MainInstance ().musicOn = state;
			
			CryptoPlayerPrefs.SetInt ("musicOn", state ? 1 : 0);
			CryptoPlayerPrefs.Save ();
		}

		private void VoiceToggled(bool state){
			Main.MainInstance ().voiceEffectsOn = state;

			CryptoPlayerPrefs.SetInt ("voiceEffectsOn", state ? 1 : 0);
			CryptoPlayerPrefs.Save ();
		}
		
		public void SendFeedback()
		{
			string to = "support@studio.example";
			// EscapeURL writes spaces as '+', and these are replaced with %20 so the mailto
			// subject reads with spaces; the subject carries the product name, version, device
			// model and OS.
			string subject = WWW.EscapeURL ("Feedback for " + CandyBase.instance.productName + " v" + CandyBase.instance.versionString + " (" + SystemInfo.deviceModel + ") (" + SystemInfo.operatingSystem + ")").Replace("+","%20");
			Application.OpenURL("mailto:" + to + "?subject=" + subject);
			
		}
	}
}
