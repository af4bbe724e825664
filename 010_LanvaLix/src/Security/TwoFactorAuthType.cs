namespace LanvaLix.Security
{
	/// <summary>
	/// How a second-factor code was delivered.
	/// </summary>
	public enum TwoFactorAuthType
	{
	}
}
