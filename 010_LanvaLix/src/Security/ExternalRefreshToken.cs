namespace LanvaLix.Security
{
	/// <summary>
	/// A refresh token issued by an external client, stored for that client.
	/// </summary>
	public class ExternalRefreshToken
	{
		public string ClientId { get; set; }

		public string Token { get; set; }
	}
}
