namespace LanvaLix.Security
{
	/// <summary>
	/// A user's sign-in to a site, as the users API reports the last one.
	/// </summary>
	public class UserLogin
	{
	}
}
