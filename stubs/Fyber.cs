// Stand-in for the Fyber ad SDK (FyberPlugin): every request gets an ad on the next frame; an
// interstitial or rewarded video "plays" for one frame with the app paused, then finishes with
// CLOSE_FINISHED; the banner is a shown/hidden flag. What a person would see is printed as "ad: ...".
using System;
using UnityEngine;

namespace FyberPlugin {
	/// <summary>
	/// Requesters never fail here: each Request raises AdAvailable on the next frame. NativeError,
	/// AdNotAvailable and RequestFail are never raised, so handlers for them never run. A started
	/// interstitial or rewarded ad always finishes with status OK, whatever the Settings hold. A
	/// banner's Start only marks it visible.
	/// </summary>
	public enum AdFormat { BANNER, INTERSTITIAL, REWARDED_VIDEO }

	public enum AdStatus { OK, ERROR }

	public class Fyber {
		public string AppId { get; private set; }
		public string SecurityToken { get; private set; }

		public static Fyber With(string appId) {
			return new Fyber { AppId = appId };
		}

		public Fyber WithSecurityToken(string token) {
			SecurityToken = token;
			return this;
		}

		public Settings Start() {
			return new Settings();
		}
	}

	public class Settings {
		public bool NotifyOnCompletion = true;
		public bool NotifyOnReward = true;

		public Settings NotifyUserOnCompletion(bool notify) {
			NotifyOnCompletion = notify;
			return this;
		}

		public Settings NotifyUserOnReward(bool notify) {
			NotifyOnReward = notify;
			return this;
		}
	}

	public static class FyberCallback {
		public static event Action<string> NativeError;
		public static event Action<Ad> AdAvailable;
		public static event Action<AdFormat> AdNotAvailable;
		public static event Action<RequestError> RequestFail;
		public static event Action<Ad> AdStarted;
		public static event Action<AdResult> AdFinished;

		internal static void RaiseAdAvailable(Ad ad) { Raise(AdAvailable, ad); }
		internal static void RaiseAdStarted(Ad ad) { Raise(AdStarted, ad); }
		internal static void RaiseAdFinished(AdResult result) { Raise(AdFinished, result); }

		// each handler on its own: one that throws is logged and the others still run
		private static void Raise<T>(Action<T> handlers, T arg) {
			if (handlers == null) {
				return;
			}
			foreach (Delegate d in handlers.GetInvocationList()) {
				try {
					((Action<T>)d)(arg);
				} catch (Exception e) {
					Engine.LogException(e);
				}
			}
		}

		internal static void Reset() {
			NativeError = null;
			AdAvailable = null;
			AdNotAvailable = null;
			RequestFail = null;
			AdStarted = null;
			AdFinished = null;
		}
	}

	public class Ad {
		public AdFormat AdFormat { get; private set; }

		internal Ad(AdFormat format) {
			AdFormat = format;
		}

		/// <summary>Plays the ad: next frame AdStarted and the app paused, a frame later the app back and AdFinished.</summary>
		public virtual void Start() {
			Engine.NextFrame(() => {
				Engine.Print(AdFormat == AdFormat.REWARDED_VIDEO ? "ad: rewarded video shown" : "ad: interstitial shown");
				FyberCallback.RaiseAdStarted(this);
				Engine.SetPaused(true);
				Engine.NextFrame(() => {
					Engine.SetPaused(false);
					FyberCallback.RaiseAdFinished(new AdResult(AdFormat, AdStatus.OK, "CLOSE_FINISHED"));
				});
			});
		}
	}

	public class BannerAd : Ad {
		public bool Visible { get; private set; }

		internal BannerAd() : base(AdFormat.BANNER) {
		}

		public override void Start() {
			Show();
		}

		public void Show() {
			if (!Visible) {
				Visible = true;
				Engine.Print("ad: banner shown");
			}
		}

		public void Hide() {
			if (Visible) {
				Visible = false;
				Engine.Print("ad: banner hidden");
			}
		}
	}

	public class AdResult {
		public AdFormat AdFormat { get; private set; }
		public AdStatus Status { get; private set; }
		public string Message { get; private set; }

		public AdResult(AdFormat format, AdStatus status, string message) {
			AdFormat = format;
			Status = status;
			Message = message;
		}

		public override string ToString() {
			return AdFormat + " " + Status + " " + Message;
		}
	}

	public class RequestError {
		public string Description { get; private set; }

		public RequestError(string description) {
			Description = description;
		}

		public override string ToString() {
			return Description;
		}
	}

	public static class AdMobNetworkBannerSizes {
		public const string BANNER = "BANNER";
	}

	public class InterstitialRequester {
		public static InterstitialRequester Create() {
			return new InterstitialRequester();
		}

		public void Request() {
			Engine.NextFrame(() => FyberCallback.RaiseAdAvailable(new Ad(AdFormat.INTERSTITIAL)));
		}
	}

	public class RewardedVideoRequester {
		public static RewardedVideoRequester Create() {
			return new RewardedVideoRequester();
		}

		public void Request() {
			Engine.NextFrame(() => FyberCallback.RaiseAdAvailable(new Ad(AdFormat.REWARDED_VIDEO)));
		}
	}

	public class BannerRequester {
		public string NetworkSize { get; private set; }

		public static BannerRequester Create() {
			return new BannerRequester();
		}

		public BannerRequester WithNetworkSize(string size) {
			NetworkSize = size;
			return this;
		}

		public void Request() {
			Engine.NextFrame(() => FyberCallback.RaiseAdAvailable(new BannerAd()));
		}
	}
}
