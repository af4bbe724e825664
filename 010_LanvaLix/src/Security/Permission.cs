namespace LanvaLix.Security
{
	/// <summary>
	/// A stored permission.
	/// </summary>
	public class Permission : ApiEntity
	{
	}
}
