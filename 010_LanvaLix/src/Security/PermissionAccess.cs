namespace LanvaLix.Security
{
	/// <summary>
	/// What a permission group gives access to.
	/// </summary>
	public class PermissionAccess
	{
	}
}
