namespace LanvaLix.Security
{
	/// <summary>
	/// The access granted once a second-factor code is verified.
	/// </summary>
	public class AccessToken
	{
		public string Token { get; set; }
	}
}
