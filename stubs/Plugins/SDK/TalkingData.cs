// Stands in for TalkingData Game Analytics (TalkingDataGA, TDGAAccount, TDGAItem, TDGAMission,
// TDGAVirtualCurrency). Records nothing and sends nothing off the machine.
using System.Collections.Generic;

public static class TalkingDataGA
{
	public static void OnStart(string appId, string channelId) { }
	public static void OnEvent(string actionId, Dictionary<string, object> parameters) { }
}

/// <summary>
/// The account handle SetAccount returns; the game sets its level and server on it.
/// </summary>
public class TDGAAccount
{
	public static TDGAAccount SetAccount(string accountId)
	{
		return new TDGAAccount();
	}

	public void SetLevel(int level) { }
	public void SetGameServer(string gameServer) { }
}

public static class TDGAItem
{
	public static void OnPurchase(string item, int itemNumber, double priceInVirtualCurrency) { }
	public static void OnUse(string item, int itemNumber) { }
}

public static class TDGAMission
{
	public static void OnBegin(string missionId) { }
	public static void OnCompleted(string missionId) { }
}

public static class TDGAVirtualCurrency
{
	public static void OnChargeRequest(string orderId, string iapId, double currencyAmount, string currencyType, double virtualCurrencyAmount, string paymentType) { }
	public static void OnChargeSuccess(string orderId) { }
	public static void OnReward(double virtualCurrencyAmount, string reason) { }
}
