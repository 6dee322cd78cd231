/*
 * Runs Google Play purchases, restores and product queries through a Java plugin object.
 * CreateNativeInstance fills _bridge.Ptr, which every later call uses, and StartSdkImpl must run
 * before CanMakePaymentImpl can report true. Each request method calls the plugin, gets back an
 * integer request id, and stores the callback and products under it in _requests. The three
 * message handlers all pass the plugin's JSON answer to Respond, which looks up and removes the
 * pending request, maps the result code, updates the matching products' prices and state, and
 * calls the callback. Verifiers get their native instance when added and release it in
 * DestroyNativeInstance.
 */
using UnityEngine;
using systemCollections = System.Collections.Generic;
using NiceJson;

namespace ralnoBex.InAppPurchases {
	// Google Play billing through the Java plugin; it answers by UnitySendMessage with
	// {"rId": request id, "rc": result code, "data": [{"oId": product id, "price": formatted price}]}.
	public class uxIapManager_GP : uxIapManager {
		//--------------------------------

		const string JSON_REQUEST_ID_KEY = "rId";
		const string JSON_DATA_KEY = "data";
		const string JSON_OBJECT_ID_KEY = "oId";
		const string JSON_PRICE_KEY = "price";
		const string JSON_RESULT_CODE_KEY = "rc";

		const int JSON_RESULT_CODE_OK = 0;
		const int JSON_RESULT_CODE_FAILED = 1;
		const int JSON_RESULT_CODE_CANCELLED = 2;
		const int JSON_RESULT_CODE_ALREADY_OWNED = 3;

		//--------------------------------

		class Request {
			public IapEventHandler Callback;
			/// <summary>
			/// Null for restore requests, so FindProduct creates a new NotConsumable product for
			/// every id in that answer.
			/// </summary>
			public uxIapProduct[] Products;
		}

		/// <summary>
		/// Keyed by the id the plugin returns. An entry stays until the answer with that id
		/// arrives; answers with unknown ids are dropped.
		/// </summary>
		systemCollections.Dictionary<int, Request> _requests = new systemCollections.Dictionary<int, Request>();
		systemCollections.List<uxIapVerifier> _verifiers = new systemCollections.List<uxIapVerifier>();
		/// <summary>
		/// Set only by StartSdkImpl. Until then CanMakePaymentImpl is false without calling the
		/// plugin, because &amp;&amp; short-circuits.
		/// </summary>
		bool _sdkStarted = false;

		protected override void CreateNativeInstance() {
			using (AndroidJavaClass jo = new AndroidJavaClass("com.ralnobex.iap.uxIapManager")) {
				_bridge.Ptr = jo.CallStatic<AndroidJavaObject>("getInstance");
			}
		}

		protected override void DestroyNativeInstance() {
			for (int i=0; i<_verifiers.Count; i++) {
				_verifiers[i].DestroyNativeInstance();
			}
			_bridge.Ptr = null;
		}

		/// <summary>
		/// Codes other than 0, 2 and 3 fall to Failure, including JSON_RESULT_CODE_FAILED: 2 gives
		/// Cancelled and 7 gives Failure.
		/// </summary>
		static IapResultCodes GetResultCode(int nativeResultCode) {
			switch (nativeResultCode) {
				case JSON_RESULT_CODE_OK: return IapResultCodes.Ok;
				case JSON_RESULT_CODE_CANCELLED: return IapResultCodes.Cancelled;
				case JSON_RESULT_CODE_ALREADY_OWNED: return IapResultCodes.ItemAlreadyOwned;
			}
			return IapResultCodes.Failure;
		}

		//--------------------------------

		protected override void StartSdkImpl() {
			_bridge.Ptr.Call("start");
			_sdkStarted = true;
		}

		protected override bool CanMakePaymentImpl {
			get { return _sdkStarted && _bridge.Ptr.Call<bool>("canMakePayment"); }
		}

		protected override void AddVerifierImpl(uxIapVerifier verifier) {
			verifier.CreateNativeInstance();
			_verifiers.Add(verifier);
		}

		protected override void PurchaseProductImpl(uxIapProduct product, IapEventHandler callback) {
			// The boolean tells the plugin whether the product is consumable. The returned id
			// becomes the key of the pending request.
			var reqId = _bridge.Ptr.Call<int>("purchaseProduct", product.Id, product.ProductType == uxIapProductType.Consumable);
			AddRequest(reqId, callback, new uxIapProduct[] { product });
		}

		protected override void RestorePurchasesImpl(IapEventHandler callback) {
			// Answers at once with CannotMakePayment and registers nothing, so the plugin is never
			// asked.
			if (!CanMakePaymentImpl) {
				callback(this, new IapEventArgs(IapResultCodes.CannotMakePayment));
				return;
			}
			AddRequest(_bridge.Ptr.Call<int>("restorePurchases"), callback, null);
		}

		protected override void RequestProductsDataImpl(uxIapProduct[] products, string[] productIds, bool reset, IapEventHandler callback) {
			// Reset runs before the availability check, so the products are marked OutOfDate with
			// no price even when the request is refused.
			if (reset) {
				for (int i=0; i<products.Length; i++) {
					products[i].Reset();
				}
			}
			if (!CanMakePaymentImpl) {
				callback(this, new IapEventArgs(IapResultCodes.CannotMakePayment));
				return;
			}
			// The cast passes the string array as a single Java argument; without it, C# would
			// spread the array over the params parameter.
			AddRequest(_bridge.Ptr.Call<int>("requestProducts", (object)productIds), callback, products);
		}

		void AddRequest(int reqId, IapEventHandler callback, uxIapProduct[] products) {
			var req = new Request();
			req.Callback = callback;
			req.Products = products;
			// Dictionary.Add throws if the plugin returns an id that is still pending.
			_requests.Add(reqId, req);
		}

		//--------------------------------

		void OnPurchaseFinished(string msg) {
			Respond(msg);
		}
		void OnPurchasesRestored(string msg) {
			Respond(msg);
		}
		void OnProductsReceived(string msg) {
			Respond(msg);
		}

		void Respond(string msg) {
			var json = JsonNode.ParseJsonString(msg);
			Request req;
			// A message without an id reads as -1 and is dropped unless a request is stored under
			// -1.
			int reqId = json.GetInt(JSON_REQUEST_ID_KEY, -1);
			if (!_requests.TryGetValue(reqId, out req)) {
				return;
			}
			// Removed before the callback runs, so each id is answered once and a repeated answer
			// is ignored.
			_requests.Remove(reqId);

			// A missing rc counts as failed: {"rId":5} gives Failure.
			var args = new IapEventArgs(GetResultCode(json.GetInt(JSON_RESULT_CODE_KEY, JSON_RESULT_CODE_FAILED)));
			var products = new systemCollections.List<uxIapProduct>();
			var data = json.GetArray(JSON_DATA_KEY);
			// With no data array the loop does not run, and args.Products is an empty array rather
			// than null.
			for (int i=0; data != null && i<data.Count; i++) {
				// Requested products are updated in place, so callers holding them see the new
				// price and the Updated state. An entry without a price keeps the old one.
				var product = FindProduct(req.Products, data[i].GetString(JSON_OBJECT_ID_KEY, null));
				product.FormattedPrice = data[i].GetString(JSON_PRICE_KEY, product.FormattedPrice);
				product.State = uxIapProductState.Updated;
				products.Add(product);
			}
			args.Products = products.ToArray();

			if (req.Callback != null) {
				req.Callback(this, args);
			}
		}

		static uxIapProduct FindProduct(uxIapProduct[] products, string id) {
			for (int i=0; products != null && i<products.Length; i++) {
				if (products[i].Id == id) {
					return products[i];
				}
			}
			// An id not found among the request's products gets a new product, which callers see
			// only through args.Products.
			return new uxIapProduct(id, uxIapProductType.NotConsumable);
		}

		//--------------------------------
	}

} // namespace ralnoBex.InAppPurchases
