/*
 * One row in the pack list. Setting packValue fills the direct children by name: the flag sprite
 * from PackSelect.instance.packIconSprites, the title from levelTitle, and the max letters and
 * experience points from Main. Setting enabled recolours the same children and swaps the action
 * icon between the play and lock sprites. levelTitle must be assigned before packValue, as
 * PackSelect.SetupPackCells does, because the title is copied only inside the packValue setter.
 */
using ZKWCryptoPlayerPrefs;
using UnityEngine;
using UnityEngine.UI;

namespace Telvanex.A7
{
	public class PackCell : MonoBehaviour
	{
		private int _packValue;
		public string levelTitle;
		public int packValue {
			get {
				return _packValue;
			}
			set {
				_packValue = value;

				foreach (Transform child in transform) {
					
					if (child.gameObject.name.Equals("Pack Icon Flag")) {				
						// The dictionary indexer throws if the key is missing; for example, pack 3
						// needs a sprite named "a7_icon_pack3".
						child.GetComponent<Image>().sprite = PackSelect.instance.packIconSprites["a7_icon_pack" + _packValue];
					} else if (child.gameObject.name.Equals ("Pack Title")) {
						child.GetComponent<Text> ().text = levelTitle;
					} else if (child.gameObject.name.Equals ("Pack Max Letters")) {
						child.GetComponent<Text> ().text = Main.MainInstance ().MaxLettersForPack (_packValue) + " Letter Max";
					} else if (child.gameObject.name.Equals ("Pack Experience")) {
						child.GetComponent<Text> ().text = "Experience: " + Main.MainInstance ().TotalSophisticationNeededForPack (_packValue) + "pts";
					}
					
				}
			}
		}

		private bool _enabled;
		/// <summary>
		/// This hides the inherited Behaviour.enabled, so assigning it through a PackCell only
		/// restyles the row and does not switch the component on or off.
		/// </summary>
		public bool enabled {
			get {
				return _enabled;
			}
			set {
				_enabled = value;
				
				// Unlocked parts are opaque white. Locked text uses 20% alpha; the
				// flag and action icon use 15%.
				Color white = new Color (1.0f, 1.0f, 1.0f, 1.00f);
				// Only the title is highlighted yellow when unlocked; the other parts use plain
				// white.
				Color yellow_highlight = new Color (1.0f, 1.0f, 0, 1.00f);
				Color fade_out_white = new Color (1.0f, 1.0f, 1.0f, 0.20f);
				Color fade_out_white_icon = new Color (1.0f, 1.0f, 1.0f, 0.15f);
				
				foreach (Transform child in transform) {
					
					if (child.gameObject.name.Equals ("Pack Icon Flag")) {
						if (_enabled) {
							child.GetComponent<Image> ().color = white;
						} else {
							child.GetComponent<Image> ().color = fade_out_white_icon;
						}
					} else if (child.gameObject.name.Equals ("Pack Title")) {
						if (_enabled) {
							child.GetComponent<Text> ().color = yellow_highlight;
						} else {
							child.GetComponent<Text> ().color = fade_out_white;
						}
					} else if (child.gameObject.name.Equals ("Pack Max Letters")) {
						if (_enabled) {
							child.GetComponent<Text> ().color = white;
						} else {
							child.GetComponent<Text> ().color = fade_out_white;
						}
					} else if (child.gameObject.name.Equals ("Pack Experience")) {
						if (_enabled) {
							child.GetComponent<Text> ().color = white;
						} else {
							child.GetComponent<Text> ().color = fade_out_white;
						}
					} else if (child.gameObject.name.Equals ("Pack Action Icon")) {
						if (_enabled) {
							child.GetComponent<Image> ().sprite = PackSelect.instance.playSprite;
							child.GetComponent<Image> ().color = white;
						} else {
							child.GetComponent<Image> ().sprite = PackSelect.instance.lockSprite;
							child.GetComponent<Image> ().color = fade_out_white_icon;
						}
					} else if (_enabled) {						
						child.GetComponent<Image> ().color = white;
					} else {
						child.GetComponent<Image> ().color = fade_out_white;
					}
				}
			}
		}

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
