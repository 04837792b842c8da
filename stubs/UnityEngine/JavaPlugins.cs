// Stand-in of the app's Java-side plug-ins for Google Play billing and for Twitter/LINE, which cannot be
// had here. They answer the way Unity plug-ins answer: by UnitySendMessage to the calling object, on the
// next step. Billing answers every purchase as not paid (cancelled); Twitter answers a log-in as cancelled;
// LINE is not installed. Only a test's own call (AnswerPurchasesAsPaid, AnswerTwitterLogIn) changes that,
// and Engine.Reset (a new start of the app) forgets it.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class JavaPlugins
	{
		internal const string BILLING_PLUGIN = "jp.co.lanvivia.oyaji.BillingPlugin";
		internal const string SNS_PLUGIN = "jp.co.lanvivia.oyaji.SNSPlugin";
		private const int PRICE_STEP = 100;

		/** Whether this device supports billing: a property of the device (the host's --no-billing clears it). */
		public static bool billingSupported = true;

		private static bool purchasesPaid;
		private static bool twitterLogsIn;
		private static bool twitterLoggedIn;
		private static string snsObject;
		private static readonly List<string> receipts = new List<string>();

		/** A test's own call: from now on a purchase is paid (until the next start of the app). */
		public static void AnswerPurchasesAsPaid()
		{
			purchasesPaid = true;
		}

		/** A test's own call: from now on a Twitter log-in succeeds and a post is accepted. */
		public static void AnswerTwitterLogIn()
		{
			twitterLogsIn = true;
		}

		internal static void Reset()
		{
			purchasesPaid = false;
			twitterLogsIn = false;
			twitterLoggedIn = false;
		}

		/** Google Play billing: its receipts outlive the app, as the store keeps them. */
		internal static object AnswerBilling(string methodName, object[] args)
		{
			string caller = (string)args[0];
			switch (methodName) {
			case "setUp":
				Engine.UnitySendMessage(caller, "OnSetUp", billingSupported ? "true" : "false");
				break;
			case "requestProductInfos":
				string[] ids = ((string)args[1]).Split('\t');
				string answer = "SUCCESS";
				for (int i = 0; i < ids.Length; i++) {
					answer += "\n" + ids[i] + "\t" + ids[i] + "\t" + PRICE_STEP * (i + 1);
				}
				Engine.UnitySendMessage(caller, "OnRequestProductInfos", answer);
				break;
			case "purchaseProduct":
				if (purchasesPaid) {
					string receipt = "receipt-" + (receipts.Count + 1);
					receipts.Add(receipt);
					Engine.UnitySendMessage(caller, "OnPurchaseProduct", "SUCCESS\t" + args[1] + "\t" + receipt);
				} else {
					Engine.UnitySendMessage(caller, "OnPurchaseProduct", "CANCEL");
				}
				break;
			case "verifyReceipt":
				Engine.UnitySendMessage(caller, "OnVerifyReceipt", receipts.Contains((string)args[1]) ? "SUCCESS" : "ERROR");
				break;
			}
			return null;
		}

		/** Twitter and LINE. */
		internal static object AnswerSNS(string methodName, object[] args)
		{
			switch (methodName) {
			case "init":
				snsObject = (string)args[0];
				Engine.UnitySendMessage(snsObject, "OnInit", string.Empty);
				break;
			case "logIn":
				twitterLoggedIn = twitterLogsIn;
				Engine.UnitySendMessage(snsObject, "OnLogIn", twitterLoggedIn ? "SUCCESS" : "CANCEL");
				break;
			case "logOut":
				twitterLoggedIn = false;
				break;
			case "isLoggedIn":
				return twitterLoggedIn;
			case "post":
			case "postWithImage":
				Engine.UnitySendMessage(snsObject, "OnPost", twitterLoggedIn ? "SUCCESS" : "ERROR");
				break;
			case "sendLineMessage":
				return false;
			}
			return null;
		}
	}
}
