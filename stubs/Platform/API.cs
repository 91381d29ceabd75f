// Stand-in for the platform SDK gateway (sign-in, account bind, store purchase and product query, event log, local notifications).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ElneRo {
	/// <summary>
	/// The platform SDK as seen by the game. Sign-in gives the local account named by the
	/// GAME_ACCOUNT setting (default "player1"). A purchase answers "not paid" unless a test has set
	/// <see cref="TestPurchaseResult"/>. Answers come on the next frame, as the SDK's do.
	/// </summary>
	public class API : MonoBehaviourSingleton<API> {
		public delegate void OnCallback(bool isSuccess, object userData);

		public class UserInfo {
			public string uid;
			public string token;
		}

		public class SwitchAndBindInfo {
			/// <summary>"Switch" or "Binding" after a switch or bind; empty when none happened.</summary>
			public string type = string.Empty;
		}

		public class Product {
			public string id;
			public string price;
			public string currencyCode;
			public string currencySymbol;
		}

		public class ProductInfo {
			public Product[] products = new Product[0];
		}

		/// <summary>What a purchase answers. Only a test sets it; the game never pays otherwise.</summary>
		public static bool TestPurchaseResult = false;

		/// <summary>Price that the product query gives every product.</summary>
		public const string PRODUCT_PRICE = "30";
		public const string PRODUCT_CURRENCY_CODE = "TWD";
		public const string PRODUCT_CURRENCY_SYMBOL = "NT$";

		/// <summary>Every EventLog call: the event name and its arguments (null when none).</summary>
		public static readonly List<KeyValuePair<string, string[]>> EventLogs = new List<KeyValuePair<string, string[]>>();

		/// <summary>The local notifications registered and not cleared: title, message, delay in seconds.</summary>
		public static readonly List<KeyValuePair<string, string>> Notifications = new List<KeyValuePair<string, string>>();
		public static readonly List<int> NotificationDelays = new List<int>();

		/// <summary>Product ids and game orders of the purchases asked for.</summary>
		public static readonly List<string> Purchases = new List<string>();

		private static bool _initialized;
		private UserInfo _userInfo;
		private ProductInfo _productInfo = new ProductInfo();
		private SwitchAndBindInfo _switchAndBindInfo = new SwitchAndBindInfo();
		private string _serverId;

		protected override void OnAwake() {
			DontDestroyOnLoad(gameObject);
		}

		public static void Init() {
			_initialized = true;
		}

		public static bool IsInitialized {
			get { return _initialized; }
		}

		public static void EventLog(string eventName, string[] args = null) {
			EventLogs.Add(new KeyValuePair<string, string[]>(eventName, args));
		}

		/// <summary>The account named by GAME_ACCOUNT (default "player1").</summary>
		public static string AccountId {
			get {
				string account = Environment.GetEnvironmentVariable("GAME_ACCOUNT");
				return string.IsNullOrEmpty(account) ? "player1" : account;
			}
		}

		/// <summary>Signs in the local account; answers success with userData given back.</summary>
		public void GalleTecAuth(string lang, OnCallback callback, object userData) {
			string uid = AccountId;
			_userInfo = new UserInfo { uid = uid, token = "token-" + uid };
			Answer(callback, true, userData);
		}

		/// <summary>The signed-in account; null before GalleTecAuth.</summary>
		public UserInfo GetUserInfo() {
			return _userInfo;
		}

		public void SetToolListInfo(string uid, string serverId) {
			_serverId = serverId;
		}

		public string GetToolListServerId() {
			return _serverId;
		}

		/// <summary>There is no other account to switch to or bind here: answers failure.</summary>
		public void AccountSwitchAndBind(OnCallback callback) {
			_switchAndBindInfo = new SwitchAndBindInfo();
			Answer(callback, false, null);
		}

		public SwitchAndBindInfo GetSwitchAndBindInfo() {
			return _switchAndBindInfo;
		}

		/// <summary>Answers the asked products, in the asked order, each with the same price.</summary>
		public void QueryProductInfo(string[] productIds, string publicKey, OnCallback callback) {
			List<Product> products = new List<Product>();
			if(productIds != null) {
				foreach(string id in productIds) {
					products.Add(new Product { id = id, price = PRODUCT_PRICE, currencyCode = PRODUCT_CURRENCY_CODE, currencySymbol = PRODUCT_CURRENCY_SYMBOL });
				}
			}
			_productInfo = new ProductInfo { products = products.ToArray() };
			Answer(callback, true, null);
		}

		public ProductInfo GetProductInfo() {
			return _productInfo;
		}

		/// <summary>Answers "not paid" unless a test set <see cref="TestPurchaseResult"/>.</summary>
		public void Purchase(string productId, string gameOrder, string serverNumber, string platformId, string publicKey, OnCallback callback) {
			Purchases.Add(productId + ":" + gameOrder);
			Answer(callback, TestPurchaseResult, null);
		}

		public void RegisterLocalNotification(string title, string message, int delaySeconds) {
			Notifications.Add(new KeyValuePair<string, string>(title, message));
			NotificationDelays.Add(delaySeconds);
		}

		public void ClearLocalNotification() {
			Notifications.Clear();
			NotificationDelays.Clear();
		}

		/// <summary>No VIP account service here: answers failure.</summary>
		public void VIPDialog(int kind, OnCallback callback) {
			Answer(callback, false, null);
		}

		public void ToollistVIPCallback(OnCallback callback) {
			Answer(callback, false, null);
		}

		private void Answer(OnCallback callback, bool isSuccess, object userData) {
			if(callback == null) return;
			StartCoroutine(AnswerNextFrame(callback, isSuccess, userData));
		}

		private IEnumerator AnswerNextFrame(OnCallback callback, bool isSuccess, object userData) {
			yield return null;
			callback(isSuccess, userData);
		}
	}
}
