namespace LanvaLix.Security
{
	/// <summary>
	/// Kind of user account.
	/// </summary>
	public enum UserType
	{
		Standard,
		Admin,
		Jtr,
		Sta
	}
}
