/*
 * Front end for in-app purchases. Instance always resolves to the uxIapManager_GP variant under
 * the bridge name. StartSdk runs once and marks the manager started even when settings are missing
 * or disabled, so later calls pass the start checks while the platform was never started.
 * Verifiers must be added before start, and purchases, restores and product queries must come
 * after it. Each public method checks state and arguments, then hands off to an abstract Impl
 * method.
 */
using UnityEngine;
using System;
using systemCollections = System.Collections.Generic;

using ralnoBex.Assemblies;

namespace ralnoBex.InAppPurchases {
	public abstract class uxIapManager : uxUnityBridgeBehaviourSingleton<uxIapManager> {
		//--------------------------------

		const string bridgeName = "uxIapManager";

		public static uxIapManager Instance {
			get {
				return GetInstance<uxIapManager_GP>(bridgeName);
			}
		}

		//--------------------------------

		private bool _started = false;
		public bool IsStarted { get { return _started; } }

		/// <summary>
		/// Returns true when the started state equals value. Otherwise it throws, with a message
		/// chosen by the current state, or returns false when throwError is false. For example,
		/// AddVerifier after start throws the "after SDK has been started" message.
		/// </summary>
		protected bool CheckStarted(bool value, bool throwError=true) {
			if (value == _started) {
				return true;
			}
			if (throwError) {
				throw new System.InvalidOperationException(_started ? "It is not permitted to call this method after SDK has been started" : "It is not permitted to call this method before SDK has been started");
			}
			return false;
		}

		protected abstract void StartSdkImpl();
		public uxIapManager StartSdk() {
			if (_started) {
				return this;
			}

			var settings = uxAssembly.Instance.InAppPurchases;
			if (settings == null || !settings.Enabled) {
				Debug.Log("uxIapManager is disabled");
			} else {
				StartSdkImpl();
			}

			// This is set even when StartSdkImpl was skipped.
			_started = true;
			return this;
		}

		//--------------------------------

		protected static string[] GetProductIdsArray(uxIapProduct[] products, bool reset=false) {
			var ids = new string[products.Length];
			for (int i=0; i<products.Length; i++) {
				ids[i] = products[i].Id;
				// Each product is marked OutOfDate before a request. Every caller in this class
				// passes only the array, so Reset is not applied here; the reset flag goes to the
				// Impl instead.
				products[i].State = uxIapProductState.OutOfDate;
				if (reset) {
					products[i].Reset();
				}
			}
			return ids;
		}

		protected static uxIapProduct[] GetProductsArray(params string[] productIds) {
			var products = new uxIapProduct[productIds.Length];
			for (int i=0; i<productIds.Length; i++) {
				// Products built from ids have an Undefined type, so PurchaseProduct would reject
				// them.
				products[i] = new uxIapProduct(productIds[i], uxIapProductType.Undefined);
			}
			return products;
		}

		protected abstract bool CanMakePaymentImpl { get; }

		public bool CanMakePayment { 
			get { 
				// Before start, this returns false instead of throwing.
				return CheckStarted(true, false) && CanMakePaymentImpl;
			}
		}

		protected abstract void AddVerifierImpl(uxIapVerifier verifier);

		public void AddVerifier(uxIapVerifier verifier) {
			// Throws if already started; a null verifier is then ignored silently.
			CheckStarted(false);
			if (verifier != null) {
				AddVerifierImpl(verifier);
			}
		}

		//--------------------------------

		protected abstract void PurchaseProductImpl(uxIapProduct product, IapEventHandler callback);

		public void RestorePurchases(IapEventHandler callback) {
			CheckStarted(true);
			RestorePurchasesImpl(callback);
		}
		protected abstract void RestorePurchasesImpl(IapEventHandler callback);

		public void PurchaseProduct(uxIapProduct product, IapEventHandler callback) {
			CheckStarted(true);

			if (product == null) {
				throw new System.NullReferenceException("uxIapManager.PurchaseProduct: product cannot be null");
			}
			if (callback == null) {
				throw new System.NullReferenceException("uxIapManager.PurchaseProduct: callback cannot be null");
			}

			if (product.ProductType == uxIapProductType.Undefined) {
				throw new System.InvalidOperationException("uxIapManager.PurchaseProduct: product type is not specified");
			}

			// A device that cannot pay is reported through the callback, synchronously, not as an
			// exception.
			if (!CanMakePaymentImpl) {
				callback(this, new IapEventArgs(IapResultCodes.CannotMakePayment));

			} else {
				PurchaseProductImpl(product, callback);
			}
		}

		public void PurchaseConsumable(string productId, IapEventHandler callback) {
			PurchaseProduct(new uxIapProduct(productId, uxIapProductType.Consumable), callback);
		}

		public void PurchaseNotConsumable(string productId, IapEventHandler callback) {
			PurchaseProduct(new uxIapProduct(productId, uxIapProductType.NotConsumable), callback);
		}

		//--------------------------------

		protected abstract void RequestProductsDataImpl(uxIapProduct[] products, string[] productIds, bool reset, IapEventHandler callback);

		public void RequestProductsData(uxIapProduct[] products, bool reset, IapEventHandler callback) {
			CheckStarted(true);
			RequestProductsDataImpl(products, GetProductIdsArray(products), reset, callback);
		}

		public void RequestProductsData(uxIapProduct[] products, IapEventHandler callback) {
			// When reset is not given, it defaults to true.
			RequestProductsData(products, true, callback);
		}

		public void RequestProductsData(string[] productIds, bool reset, IapEventHandler callback) {
			CheckStarted(true);
			// These products are newly created, so they are not marked OutOfDate first.
			RequestProductsDataImpl(GetProductsArray(productIds), productIds, reset, callback);
		}

		public void RequestProductsData(string[] productIds, IapEventHandler callback) {
			CheckStarted(true);
			RequestProductsDataImpl(GetProductsArray(productIds), productIds, true, callback);
		}

		//--------------------------------
	}

} // namespace ralnoBex.InAppPurchases
