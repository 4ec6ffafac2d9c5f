/*
 * Holds one purchase order, either read from the store's JSON fields or made locally for a
 * product. The local form has an empty token and a random Signature, and it leaves OrderId and
 * OriginalJson null.
 */
using System;
using System.Collections.Generic;
using IAPSystem.IapTypes;

namespace IAPSystem
{
	public class IapOrderItem
	{
		public IapOrderItem(IDictionary<string, object> jsonData)
		{
			// Each key is optional: a missing key leaves its property null, while a key whose
			// value is null throws on ToString.
			if(jsonData.ContainsKey("orderId"))
				this.OrderId = jsonData["orderId"].ToString();
			if(jsonData.ContainsKey("productId"))
				ProductId = jsonData["productId"].ToString();
			if(jsonData.ContainsKey("purchaseToken"))
				PurchaseToken = jsonData["purchaseToken"].ToString();
			if(jsonData.ContainsKey("signature"))
				Signature = jsonData["signature"].ToString();
			if(jsonData.ContainsKey("originalJson"))
				OriginalJson = jsonData["originalJson"].ToString();
		}

		public IapOrderItem(IapType type)
		{
			ProductId = type.IapName;
			PurchaseToken = string.Empty;
			Signature = Uniqid(string.Empty, true);
		}

		public string OrderId { get; private set; }
        public string ProductId { get; private set; }
        public string PurchaseToken { get; private set; }
        public string Signature { get; private set; }
		public string OriginalJson { get; private set; }
		
		private string Uniqid(string prefix, bool moreEntropy){
			if (String.IsNullOrEmpty(prefix)) {
	    		prefix = String.Empty;
			}
			// Guid strings use the 36-character hyphenated form, so with an empty prefix the 23
			// kept characters are the first GUID's first four groups, e.g.
			// xxxxxxxx-xxxx-xxxx-xxxx; a prefix uses up part of that length.
			return !moreEntropy ? String.Concat(prefix, Guid.NewGuid()).Substring(0, 13) : String.Concat(prefix, Guid.NewGuid(), Guid.NewGuid()).Substring(0, 23);
		}

    }
}
