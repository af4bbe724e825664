namespace LanvaLix.Security
{
	/// <summary>
	/// A stored group of permissions.
	/// </summary>
	public class PermissionGroup : ApiEntity
	{
	}
}
