/*
 * Describes a store product. Its id and type are fixed at construction, while State and
 * FormattedPrice are filled in by store answers and cleared by Reset.
 */
using System;

namespace ralnoBex.InAppPurchases {
	public enum uxIapProductType {
		Undefined,
		Consumable,
		NotConsumable
	}

	public enum uxIapProductState {
		OutOfDate,
		Updated
	}

	public enum IapResultCodes {
		Ok,
		Failure,
		Cancelled,
		ItemAlreadyOwned,
		CannotMakePayment
	}

	public delegate void IapEventHandler(object sender, IapEventArgs args);

	public class uxIapProduct {
		//--------------------------------

		public readonly string Id;
		public readonly uxIapProductType ProductType;

		public uxIapProductState State { get; set; }
		public string FormattedPrice { get; set; }

		public uxIapProduct(string id, uxIapProductType productType) {
			Id = id;
			ProductType = productType;
		}

		//--------------------------------

		public void Reset() {
			// A product stays OutOfDate with no price until a product answer marks it Updated.
			State = uxIapProductState.OutOfDate;
			FormattedPrice = null;
		}

		public override string ToString() {
			return string.Format("uxIapProduct id={0} type={1} state={2} price={3}", Id, ProductType, State, FormattedPrice);
		}

		//--------------------------------
	}

} // namespace ralnoBex.InAppPurchases
