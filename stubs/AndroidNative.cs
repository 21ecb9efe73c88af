// Stand-in for the Android native plugin: dialogs and messages (printed, answered by the host),
// local notifications (printed and listed), Google Play billing (answered on the next frame with the
// prices the host set; purchases are unpaid unless a test sets them paid), settings, the rating page
// and the Facebook init. Plain C#, no device.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace SA.Common.Pattern {
	/// <summary>
	/// Static lists, events and lazily made instances carry all state between calls, and each class
	/// with such state has its own Reset. Each Singleton&lt;T&gt; instance registers a reset when
	/// it is first read, and Singletons.Reset runs those resets and then forgets them. A popup
	/// joins a shared list in its base constructor. AndroidDialog.Answer takes popups off that list
	/// newest first and turns the host's yes or no into YES, NO or CLOSED, depending on the popup's
	/// type. Popups, billing and the Facebook init call each event handler in its own try, so a
	/// handler that throws is logged and the rest still run.
	/// </summary>
	public abstract class Singleton<T> where T : new() {
		private static T _instance;
		private static bool _made;

		public static T Instance {
			get {
				if (!_made) {
					_instance = new T();
					_made = true;
					Singletons.resets.Add(() => { _instance = default(T); _made = false; });
				}
				return _instance;
			}
		}
	}

	internal static class Singletons {
		internal static readonly List<Action> resets = new List<Action>();

		internal static void Reset() {
			foreach (Action reset in resets) {
				reset();
			}
			resets.Clear();
		}
	}
}

public enum AndroidDialogResult { YES, NO, CLOSED }

/// <summary>A dialog or message box left open until the host answers it.</summary>
public abstract class AndroidPopup {
	internal static readonly List<AndroidPopup> open = new List<AndroidPopup>();

	public string Title { get; private set; }
	public string Message { get; private set; }

	public event Action<AndroidDialogResult> ActionComplete;

	protected AndroidPopup(string title, string message) {
		Title = title;
		Message = message;
		open.Add(this);
	}

	internal abstract AndroidDialogResult ResultFor(bool yes);

	internal void Complete(AndroidDialogResult result) {
		if (ActionComplete == null) {
			return;
		}
		foreach (Delegate d in ActionComplete.GetInvocationList()) {
			try {
				((Action<AndroidDialogResult>)d)(result);
			} catch (Exception e) {
				Engine.LogException(e);
			}
		}
	}

	internal static string OneLine(string text) {
		return Regex.Replace(text ?? "", @"\s*\n\s*", " ");
	}
}

public class AndroidDialog : AndroidPopup {
	public string Yes { get; private set; }
	public string No { get; private set; }

	private AndroidDialog(string title, string message, string yes, string no) : base(title, message) {
		Yes = yes;
		No = no;
		Engine.Print("dialog: " + OneLine(title) + " | " + OneLine(message) + " [" + yes + "/" + no + "]");
	}

	public static AndroidDialog Create(string title, string message) {
		return new AndroidDialog(title, message, "Yes", "No");
	}

	public static AndroidDialog Create(string title, string message, string yes, string no) {
		return new AndroidDialog(title, message, yes, no);
	}

	internal override AndroidDialogResult ResultFor(bool yes) {
		return yes ? AndroidDialogResult.YES : AndroidDialogResult.NO;
	}

	/// <summary>Host: the number of dialogs and messages open.</summary>
	public static int OpenCount {
		get { return open.Count; }
	}

	/// <summary>Host: answers the newest open dialog (yes or no) or message (closed), the one on top;
	/// false when none is open.</summary>
	public static bool Answer(bool yes) {
		if (open.Count == 0) {
			return false;
		}
		AndroidPopup popup = open[open.Count - 1];
		open.RemoveAt(open.Count - 1);
		popup.Complete(popup.ResultFor(yes));
		return true;
	}

	internal static void Reset() {
		open.Clear();
	}
}

public class AndroidMessage : AndroidPopup {
	private AndroidMessage(string title, string message) : base(title, message) {
		Engine.Print("message: " + OneLine(title) + " | " + OneLine(message));
	}

	public static AndroidMessage Create(string title, string message) {
		return new AndroidMessage(title, message);
	}

	internal override AndroidDialogResult ResultFor(bool yes) {
		return AndroidDialogResult.CLOSED;
	}
}

public class LocalNotification {
	public int Id;
	public string Title;
	public string Message;
	public int Seconds;
}

public class AndroidNotificationManager {
	private int _lastId;

	/// <summary>The notifications scheduled and not cancelled (the host may show them).</summary>
	public List<LocalNotification> Scheduled = new List<LocalNotification>();

	public int ScheduleLocalNotification(string title, string message, int seconds) {
		_lastId++;
		Scheduled.Add(new LocalNotification { Id = _lastId, Title = title, Message = message, Seconds = seconds });
		Engine.Print("notification #" + _lastId + " in " + seconds + " s: " + AndroidPopup.OneLine(title) + " | " + AndroidPopup.OneLine(message));
		return _lastId;
	}

	public void CancelLocalNotification(int id, bool clearFromPrefs) {
		Scheduled.RemoveAll(n => n.Id == id);
		Engine.Print("notification #" + id + " cancelled");
	}

	public void CancelAllLocalNotifications() {
		Scheduled.Clear();
		Engine.Print("notifications cancelled");
	}
}

public class GoogleProductTemplate {
	public string SKU = "";
	public string Title = "";
	public string OriginalJson = "";
	public float Price;
	public string PriceCurrencyCode = "";
	public string LocalizedPrice = "";
}

public class GooglePurchaseTemplate {
	public string SKU = "";
	public string OriginalJson = "";
	public string Signature = "";
}

public class BillingResult {
	public bool IsSuccess;
	public int Response;
	public string Message = "";
	public GooglePurchaseTemplate Purchase;

	public BillingResult(bool isSuccess, int response, string message, GooglePurchaseTemplate purchase) {
		IsSuccess = isSuccess;
		Response = response;
		Message = message;
		Purchase = purchase;
	}
}

public class AndroidInventory {
	public List<GoogleProductTemplate> Products = new List<GoogleProductTemplate>();
	public List<GooglePurchaseTemplate> Purchases = new List<GooglePurchaseTemplate>();

	public bool IsProductPurchased(string sku) {
		return Purchases.Exists(p => p.SKU == sku);
	}
}

/// <summary>Google Play billing; the static Client is the one connection. Every answer comes on the next frame.</summary>
public class AndroidInAppPurchaseManager {
	private const int OK = 0, USER_CANCELED = 1, ITEM_NOT_OWNED = 8;

	private class StorePrice {
		public float price;
		public string currencyCode, localizedPrice;
	}

	private static AndroidInAppPurchaseManager _client;
	private static readonly Dictionary<string, StorePrice> _storePrices = new Dictionary<string, StorePrice>();
	private static int _orders;

	public static event Action<BillingResult> ActionBillingSetupFinished;
	public static event Action<BillingResult> ActionRetrieveProducsFinished;
	public static event Action<BillingResult> ActionProductPurchased;
	public static event Action<BillingResult> ActionProductConsumed;

	/// <summary>Test hook: purchases answer paid while set. Only a test sets it; Reset clears it.</summary>
	public static bool TestPurchasesPaid;

	private readonly List<GoogleProductTemplate> _added = new List<GoogleProductTemplate>();

	public AndroidInventory Inventory = new AndroidInventory();

	public static AndroidInAppPurchaseManager Client {
		get {
			if (_client == null) {
				_client = new AndroidInAppPurchaseManager();
			}
			return _client;
		}
	}

	/// <summary>Host: the store console's price of a product, given with the product details.</summary>
	public static void SetStorePrice(string sku, float price, string currencyCode, string localizedPrice) {
		_storePrices[sku] = new StorePrice { price = price, currencyCode = currencyCode, localizedPrice = localizedPrice };
	}

	public void AddProduct(GoogleProductTemplate product) {
		_added.Add(product);
	}

	public void Connect() {
		// Setup always reports success here, with response 0. On a device, the Google Play
		// connection can fail and report an error instead.
		Engine.NextFrame(() => Raise(ActionBillingSetupFinished, new BillingResult(true, OK, "Setup successful", null)));
	}

	public void RetrieveProducDetails() {
		Engine.NextFrame(() => {
			foreach (GoogleProductTemplate p in _added) {
				StorePrice sp;
				// A SKU with no price set still comes back as a product here, priced 0 with empty
				// currency texts. The real store leaves unknown SKUs out of its answer.
				if (!_storePrices.TryGetValue(p.SKU, out sp)) {
					sp = new StorePrice { price = 0f, currencyCode = "", localizedPrice = "" };
				}
				p.Price = sp.price;
				p.PriceCurrencyCode = sp.currencyCode ?? "";
				p.LocalizedPrice = sp.localizedPrice ?? "";
				if (string.IsNullOrEmpty(p.Title)) {
					p.Title = p.SKU;
				}
				p.OriginalJson = "{\"productId\":\"" + p.SKU + "\",\"type\":\"inapp\",\"price\":\"" + p.LocalizedPrice
					+ "\",\"price_amount_micros\":" + (long)Math.Round(p.Price * 1000000.0) + ",\"price_currency_code\":\""
					+ p.PriceCurrencyCode + "\",\"title\":\"" + p.Title + "\"}";
			}
			Inventory.Products = new List<GoogleProductTemplate>(_added);
			Raise(ActionRetrieveProducsFinished, new BillingResult(true, OK, "Products retrieved", null));
		});
	}

	public void Purchase(string sku) {
		Engine.NextFrame(() => {
			if (!TestPurchasesPaid) {
				Engine.Print("billing: purchase " + sku + " unpaid");
				Raise(ActionProductPurchased, new BillingResult(false, USER_CANCELED, "unpaid", null));
				return;
			}
			_orders++;
			string order = "GPA.0000-0000-0000-" + _orders.ToString("00000");
			GooglePurchaseTemplate purchase = new GooglePurchaseTemplate {
				SKU = sku,
				OriginalJson = "{\"orderId\":\"" + order + "\",\"productId\":\"" + sku + "\",\"purchaseState\":0,\"purchaseToken\":\"token-" + _orders + "\"}",
				Signature = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("signature-" + order))
			};
			Inventory.Purchases.Add(purchase);
			Engine.Print("billing: purchase " + sku + " paid");
			Raise(ActionProductPurchased, new BillingResult(true, OK, "paid", purchase));
		});
	}

	public void Consume(string sku) {
		Engine.NextFrame(() => {
			GooglePurchaseTemplate purchase = Inventory.Purchases.Find(p => p.SKU == sku);
			if (purchase == null) {
				Raise(ActionProductConsumed, new BillingResult(false, ITEM_NOT_OWNED, "not owned", null));
				return;
			}
			Inventory.Purchases.Remove(purchase);
			Engine.Print("billing: consumed " + sku);
			Raise(ActionProductConsumed, new BillingResult(true, OK, "consumed", purchase));
		});
	}

	private static void Raise(Action<BillingResult> handlers, BillingResult result) {
		if (handlers == null) {
			return;
		}
		foreach (Delegate d in handlers.GetInvocationList()) {
			try {
				((Action<BillingResult>)d)(result);
			} catch (Exception e) {
				Engine.LogException(e);
			}
		}
	}

	internal static void Reset() {
		_client = null;
		_storePrices.Clear();
		_orders = 0;
		TestPurchasesPaid = false;
		ActionBillingSetupFinished = null;
		ActionRetrieveProducsFinished = null;
		ActionProductPurchased = null;
		ActionProductConsumed = null;
	}
}

public class AndroidNativeSettings {
	private static AndroidNativeSettings _instance;

	public string base64EncodedPublicKey = "";

	public static AndroidNativeSettings Instance {
		get {
			if (_instance == null) {
				_instance = new AndroidNativeSettings();
			}
			return _instance;
		}
	}

	internal static void Reset() {
		_instance = null;
	}
}

public static class AndroidNativeUtility {
	public static void OpenAppRatingPage(string url) {
		Application.OpenURL(url);
	}
}

public class SPFacebook {
	public static event Action OnInitCompleteAction;

	public void Init() {
		Engine.NextFrame(() => {
			if (OnInitCompleteAction == null) {
				return;
			}
			foreach (Delegate d in OnInitCompleteAction.GetInvocationList()) {
				try {
					((Action)d)();
				} catch (Exception e) {
					Engine.LogException(e);
				}
			}
		});
	}

	internal static void Reset() {
		OnInitCompleteAction = null;
	}
}
