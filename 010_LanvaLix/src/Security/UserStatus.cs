namespace LanvaLix.Security
{
	/// <summary>
	/// Which users a query returns, by account status.
	/// </summary>
	public enum UserStatus
	{
		All,
		Active
	}
}
