/*
 * Lists constant area names whose values equal their identifiers. They are passed as the area
 * argument of the Log extensions and pushed as the Area property, which SourceEnricher uses when
 * no Source is set.
 */
namespace System
{
	public static class LogArea
	{
		public const string Program = nameof(Program);
		public const string Core = nameof(Core);
		public const string SynergyData = nameof(SynergyData);
		public const string VideoPlayer = nameof(VideoPlayer);
		public const string Controls = nameof(Controls);
		public const string Authentication = nameof(Authentication);
		public const string Edits = nameof(Edits);
		public const string Tagging = nameof(Tagging);
		public const string ThirdPartyData = nameof(ThirdPartyData);
		public const string ConnectionCheck = nameof(ConnectionCheck);
		public const string OfflineData = nameof(OfflineData);
		public const string Navigation = nameof(Navigation);
	}
}
