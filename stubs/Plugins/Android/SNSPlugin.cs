// Stands in for com.es.SNSPlugin, which hands a message to the LINE, Twitter, SMS or mail app. No
// such app is here and nothing leaves the machine: the message is shown in the log and 0 returned.
using UnityEngine;

namespace AndroidPlugins
{
	[JavaClass("com.es.SNSPlugin")]
	public static class SNSPlugin
	{
		public static int sendLine(string msg) { return Share("LINE", msg); }
		public static int sendTwitter(string msg) { return Share("Twitter", msg); }
		public static int sendTwitterEx(string msg) { return Share("Twitter", msg); }
		public static int sendSMS(string msg) { return Share("SMS", msg); }
		public static int sendMail(string subject, string msg) { return Share("Mail", subject + "\n" + msg); }

		static int Share(string app, string msg)
		{
			Debug.Log("[Share " + app + "] " + msg);
			return 0;
		}
	}
}
