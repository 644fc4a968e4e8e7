// Stands in for Google in-app billing behind the FF activity (InitPurchase, QueryInventory, BuyItem,
// Consume). Nothing is bought here: a purchase answers cancelled by the user. Only a test's own call
// to SetPaidForTest makes a purchase paid; it stays owned until consumed.
using System.Collections.Generic;
using System.Text;

namespace AndroidPlugins
{
	public static class Billing
	{
		const string Controller = "FFPurchaseController";

		/// <summary>Paid purchases not yet consumed, by product ID.</summary>
		static Dictionary<string, string> _owned = new Dictionary<string, string>();
		static HashSet<string> _paid = new HashSet<string>();
		static int _orderCount;

		/// <summary>
		/// Test-only: the next purchase of this product is paid. No start, setting or stand-in calls
		/// this.
		/// </summary>
		public static void SetPaidForTest(string productId)
		{
			_paid.Add(productId);
		}

		/// <summary>
		/// The billing service is set up. When asked, owned purchases are then reported one by one.
		/// </summary>
		public static void InitPurchase(bool queryInventory)
		{
			GameActivity.Send(Controller, "OnPurchaseInitialized", "0|Setup successful.");
			if (queryInventory)
			{
				foreach (string record in _owned.Values)
				{
					GameActivity.Send(Controller, "OnQueryInventoryAdd", record);
				}
				GameActivity.Send(Controller, "OnQueryInventoryFinished", string.Empty);
			}
		}

		/// <summary>
		/// Answers every owned purchase as "receipt|signature|productId|purchaseState" groups.
		/// </summary>
		public static void QueryInventory()
		{
			GameActivity.Send(Controller, "OnQueryInventory", string.Join("|", _owned.Values));
		}

		public static void BuyItem(string productId, string developerPayload)
		{
			if (!_paid.Remove(productId))
			{
				GameActivity.Send(Controller, "OnBuyItem", (int)InAppBillingErrorCode.USER_CANCELED + "|User canceled.");
				return;
			}
			_orderCount++;
			StringBuilder receipt = new StringBuilder();
			receipt.Append("{\"orderId\":\"TEST.").Append(_orderCount).Append("\",\"productId\":\"").Append(productId);
			receipt.Append("\",\"purchaseState\":0,\"developerPayload\":\"").Append(developerPayload).Append("\"}");
			// Nothing signs the receipt here, so the signature is empty.
			string record = receipt + "||" + productId + "|0";
			_owned[productId] = record;
			GameActivity.Send(Controller, "OnBuyItem", (int)InAppBillingErrorCode.SUCCESS + "|OK|" + record);
		}

		public static void Consume(string productId)
		{
			_owned.Remove(productId);
			GameActivity.Send(Controller, "OnConsume", "0|" + productId);
		}
	}
}
