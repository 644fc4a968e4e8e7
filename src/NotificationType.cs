/// <summary>
/// Local push ids (FFNotificationController.SetLocalPush); the same id replaces the earlier
/// alarm.
/// </summary>
public enum NotificationType
{
	/// <summary>The PvP shield ends (also scheduled by UserDB as 14).</summary>
	PVP_PROTECT = 14
}
