namespace LanvaLix.Security
{
	/// <summary>
	/// An access token issued for an external client.
	/// </summary>
	public class ExternalAccessToken
	{
	}
}
