/*
 * Enumerates named sites, numbered implicitly from Editor at zero in declaration order, so
 * inserting a member renumbers every later one.
 */
using LanvaLix.Security;

namespace LanvaLix
{
	public enum SynergySite
	{
		Editor,
		ServerWeb,
		TeamSite,
		SourceManager,
		EditorPlugin,
		SynergyScout,
		Ipad,
		TeamApi,
		EaApi,
		SynergyApi,
		VideoExpress,
		TeamLogger,
		BaseballEventQATool,
		CustomerApi,
		BaseballManager,
		synworks
	}
}
