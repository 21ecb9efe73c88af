/*
 * Drives the hint store popup. Start records the singleton and finds each pack's scene object by
 * name, hiding the 200 pack's Banner. InitPrices reads those objects, so it must run after Start;
 * it fills each pack's price label and a savings line from a price list keyed by the Main IAP ids.
 * Show opens only when interaction is allowed and the store is ready. Close hides the panel and
 * may hand off to FreeHintsPanelPopup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

namespace Telvanex.A7
{
	public class StorePanelPopup : CandyPopup 
	{
	 	/// <summary>
	 	/// Set in Start; null until this object's Start has run.
	 	/// </summary>
	 	public static StorePanelPopup instance;
		public bool started = false;

		/// <summary>
		/// Pack roots looked up once in Start; GameObject.Find only returns active objects.
		/// </summary>
		GameObject _10Hints;
		GameObject _45Hints;
		GameObject _125Hints;
		GameObject _200Hints;
		GameObject _200HintsBanner;
		GameObject _550Hints;

		void Start()
		{
			instance = this;

			_10Hints = GameObject.Find("10 Hints");
			_45Hints = GameObject.Find("45 Hints");
			_125Hints = GameObject.Find("125 Hints");
			_200Hints = GameObject.Find("200 Hints");
			// Hides the first Image child named Banner under the 200 pack and keeps it in
			// _200HintsBanner.
			foreach(Image i in _200Hints.GetComponentsInChildren<Image>())
			{
				if(i.gameObject.name.Equals("Banner"))
				{
					_200HintsBanner = i.gameObject;
					_200HintsBanner.SetActive(false);
					break;
				}
			}
			_550Hints = GameObject.Find("550 Hints");
		}

		void Update()
		{

		}

		/// <summary>
		/// Every IAP id needs price and localizedPrice entries, or the dictionary indexer throws;
		/// price is parsed with float.Parse under the current culture.
		/// </summary>
		public void InitPrices(Dictionary<string, Dictionary<string, string>> priceList)
		{
			float iap1Price = float.Parse(priceList[Main.IAP1]["price"]);
			foreach(Text t in _10Hints.GetComponentsInChildren<Text>())
			{
				if(t.name.Equals("Price Text"))
				{
					t.text = priceList[Main.IAP1]["localizedPrice"];
					// The base pack has only one label to set, so the loop stops there.
					break;
				}
			}
			// Larger packs keep scanning because both the Price Text and Subtext labels need
			// setting.
			foreach(Text t in _45Hints.GetComponentsInChildren<Text>())
			{
				if(t.name.Equals("Price Text"))
				{
					t.text = priceList[Main.IAP2]["localizedPrice"];
				}
				else if(t.name.Equals("Subtext"))
				{
					float price = float.Parse(priceList[Main.IAP2]["price"]);
					// Each pack compares against its own multiple of the first pack's price: 4.5,
					// 12.5, 20 and 55.
					float iap1Cost = iap1Price * 4.5f;
					// With iap1Price 0.99 and price 2.99, iap1Cost is 4.455, the saving is 32.9
					// percent, and it rounds to 33.
					int percent = Mathf.RoundToInt(100 * ((iap1Cost - price) / iap1Cost));
					t.text = "" + percent + "% more FREE! Removes ads!";
				}
			}
			foreach(Text t in _125Hints.GetComponentsInChildren<Text>())
			{
				if(t.name.Equals("Price Text"))
				{
					t.text = priceList[Main.IAP3]["localizedPrice"];
				}
				else if(t.name.Equals("Subtext"))
				{
					float price = float.Parse(priceList[Main.IAP3]["price"]);
					float iap1Cost = iap1Price * 12.5f;
					int percent = Mathf.RoundToInt(100 * ((iap1Cost - price) / iap1Cost));
					t.text = "" + percent + "% more FREE! Removes ads!";
				}
			}
			foreach(Text t in _200Hints.GetComponentsInChildren<Text>())
			{
				if(t.name.Equals("Price Text"))
				{
					t.text = priceList[Main.IAP4]["localizedPrice"];
				}
				else if(t.name.Equals("Subtext"))
				{
					float price = float.Parse(priceList[Main.IAP4]["price"]);
					float iap1Cost = iap1Price * 20f;
					int percent = Mathf.RoundToInt(100 * ((iap1Cost - price) / iap1Cost));
					t.text = "" + percent + "% more FREE! Removes ads!";
				}
			}
			foreach(Text t in _550Hints.GetComponentsInChildren<Text>())
			{
				if(t.name.Equals("Price Text"))
				{
					t.text = priceList[Main.IAP5]["localizedPrice"];
				}
				else if(t.name.Equals("Subtext"))
				{
					float price = float.Parse(priceList[Main.IAP5]["price"]);
					float iap1Cost = iap1Price * 55f;
					int percent = Mathf.RoundToInt(100 * ((iap1Cost - price) / iap1Cost));
					t.text = "" + percent + "% more FREE! Removes ads!";
				}
			}
		}

		public override void Show()
		{
			if(CandyBase.IsInteractionBlocked())
			{
				return;
			}

			if(Main.MainInstance().storeInited)
			{
				CandyBase.LogFlurryEvent("Store - Launched");
				base.Show();
	            base.gameObject.SetActive(true);
				((Main)CandyBase.instance).PlaySoundEffect(Resources.Load<AudioClip>("Sounds/a7_sndPanelOpen"));
				// Restart(true) replays the overlay tween from its start, including its delay.
				GameObject.Find("Store Overlay").GetComponent<DOTweenAnimation>().tween.Restart(true);
			}
			else
			{
	        	// When the store is not ready, an alert is shown instead and the panel stays
	        	// hidden.
	        	AndroidMessage.Create("No Store!", "The store is not currently available, please try again later.");
			}
            
		}

        public override void Close()
        {
            base.Close();
            
			((Main)CandyBase.instance).PlaySoundEffect(Resources.Load<AudioClip>("Sounds/a7_sndPanelCloseButton"));
            base.gameObject.SetActive(false);
            
			// Checked after the store is hidden, so the free-hints panel takes its place.
			if(ShouldShowFreeHintsPanel())
			{
				FreeHintsPanelPopup.instance.Show();
			}
        }

		/// <summary>
		/// Also sets nextRewardedVideoVendor on FreeHintsPanelPopup, even when it returns false.
		/// </summary>
		private bool ShouldShowFreeHintsPanel()
		{
			// Cooldown in seconds: a reward stamped at T allows the panel only after T plus 10
			// minutes.
			int hintDelay = 600;
			
			System.DateTime lastFreeTimeStamp;
			if (CryptoPlayerPrefs.HasKey("lastRewardedTimeStamp") && System.DateTime.TryParse(CryptoPlayerPrefs.GetString("lastRewardedTimeStamp"), out lastFreeTimeStamp))
			{
				lastFreeTimeStamp = lastFreeTimeStamp.AddSeconds(hintDelay);
			}
			else
			{
				// A missing or unparsable timestamp is logged and suppresses the panel.
				CandyBase.LogFlurryEventWithParameters("Bug - Out of Business", new Dictionary<string, string>{{"Type", "Rewarded - Fyber"}});
				return false;

			}

			bool showFreeHintsPanel = Main.MainInstance().IsRewardedVideoAvailable() && System.DateTime.UtcNow > lastFreeTimeStamp;
			if(showFreeHintsPanel)
			{
				FreeHintsPanelPopup.instance.nextRewardedVideoVendor = CandyAdVendor.FYBER;
			}
			else
			{
				FreeHintsPanelPopup.instance.nextRewardedVideoVendor = CandyAdVendor.NONE;
			}
			CandyBase.DebugLog("NO ADS? " + CandyBase.instance.noAds);

			// noAds true suppresses the panel even when a video is ready.
			return CandyBase.instance.noAds == false && (FreeHintsPanelPopup.instance.nextRewardedVideoVendor != CandyAdVendor.NONE);
		}

		/// <summary>
		/// Passes the sku straight to the Android purchase client; this popup does not handle the
		/// result.
		/// </summary>
		public void PurchaseHints(string sku)
		{
			AndroidInAppPurchaseManager.Client.Purchase(sku);
		}

	}
}
