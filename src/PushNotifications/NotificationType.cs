/*
 * Push notification kinds; GetNotType returns None for unit types it does not list.
 */
namespace PushNotifications
{
	public enum NotificationType
	{
		None,
		Harvest,
		Animals,
		Craft,
		Mining,
		GoldenDecor
	}
}
