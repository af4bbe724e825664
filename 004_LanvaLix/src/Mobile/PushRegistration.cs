/*
 * Links a user's app on one device, by OS and push token, to that user's push settings.
 */
namespace LanvaLix.Mobile
{
	public sealed class PushRegistration : ApiEntity
	{
		public string UserId { get; set; }
		public string AppId { get; set; }
		public string DeviceId { get; set; }
		public OSPlatform DeviceOs { get; set; }
		public string DeviceToken { get; set; }
		public UserPushConfiguration Configuration { get; set; }
	}
}
