/*
 * Lists the kinds of permission group; Logger is the zero default.
 */
namespace LanvaLix.Security
{
	public enum PermissionGroupType
	{
		Logger,
		Sales,
		Role,
		Team,
		League,
		Sport,
		Feature,
		Special,
		Staff
	}
}
