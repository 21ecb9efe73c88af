// Stand-ins for the analytics SDKs: Flurry (KHD.FlurryAnalytics) prints each event as
// "event: NAME {k=v, k=v}"; AppsFlyer, Facebook.Unity.FB and GameAnalyticsSDK.GameAnalytics do nothing.
using System.Collections.Generic;
using UnityEngine;

namespace KHD {
	public class FlurryAnalytics {
		private static readonly FlurryAnalytics _instance = new FlurryAnalytics();

		public static FlurryAnalytics Instance {
			get { return _instance; }
		}

		public void LogEvent(string eventName) {
			Engine.Print("event: " + eventName);
		}

		/// <summary>
		/// Unlike the real Flurry SDK, which records events for upload, this stub sends nothing and
		/// only prints. A null or empty parameter set prints the same as a plain LogEvent.
		/// </summary>
		public void LogEventWithParameters(string eventName, Dictionary<string, string> parameters) {
			if (parameters == null || parameters.Count == 0) {
				LogEvent(eventName);
				return;
			}
			List<string> pairs = new List<string>();
			foreach (KeyValuePair<string, string> p in parameters) {
				pairs.Add(p.Key + "=" + p.Value);
			}
			Engine.Print("event: " + eventName + " {" + string.Join(", ", pairs) + "}");
		}
	}
}

public static class AppsFlyer {
	public static void init(string devKey) {
	}

	public static void setAppID(string appId) {
	}

	public static void createValidateInAppListener(string callbackObject, string successMethod, string failureMethod) {
	}

	public static void loadConversionData(string callbackObject, string successMethod, string failureMethod) {
	}

	public static void validateReceipt(string publicKey, string purchaseData, string signature, string price, string currency, Dictionary<string, string> extraParams) {
	}
}

namespace Facebook.Unity {
	public static class FB {
		public static void ActivateApp() {
		}

		public static void LogPurchase(float amount, string currency, Dictionary<string, object> parameters) {
		}
	}
}

namespace GameAnalyticsSDK {
	public static class GameAnalytics {
		public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature) {
		}
	}
}
