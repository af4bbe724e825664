namespace LanvaLix.Security
{
	/// <summary>
	/// State of an account's password, as the API reports it.
	/// </summary>
	public enum PasswordStatus
	{
	}
}
