// Stands in for the SmartBeat crash-reporting SDK. No report is recorded or sent off the machine.
namespace SmartBeat
{
	public static class SmartBeat
	{
		public static void setUserId(string userId) { }
	}
}
