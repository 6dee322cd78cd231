/*
 * Carries the result code of an in-app purchase operation, an optional message and the products
 * involved. IsSucceeded also counts ItemAlreadyOwned as a success.
 */
using UnityEngine;
using System;

namespace ralnoBex.InAppPurchases {
	public class IapEventArgs : EventArgs {

		//--------------------------------

		public readonly IapResultCodes ResultCode;
		public readonly string ResultMessage;
		/// <summary>
		/// Products is set after construction; until then, FindProduct returns null.
		/// </summary>
		public uxIapProduct[] Products;

		public IapEventArgs(IapResultCodes result, string message=null) {
			ResultCode = result;
			ResultMessage = message;
		}

		//--------------------------------

		public bool IsSucceeded { get { return ResultCode == IapResultCodes.Ok || ResultCode == IapResultCodes.ItemAlreadyOwned; } }

		public uxIapProduct FindProduct(string id) {
			if (Products != null) {
				for (int i=0; i<Products.Length; i++) {
					if (Products[i].Id == id) {
						return Products[i];
					}
				}
			}
			return null;
		}

		//--------------------------------

		public override string ToString() {
			return string.Format("IapEventArgs: ResultCode = {0}, Message = {1}", ResultCode.ToString(), ResultMessage);
		}

		//--------------------------------
	}

} // namespace ralnoBex.InAppPurchases
