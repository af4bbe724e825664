namespace LanvaLix.Security
{
	/// <summary>
	/// A second-factor code to verify, how it was delivered and the site asking.
	/// </summary>
	public class VerifyCode
	{
		public string Code { get; set; }

		public TwoFactorAuthType Provider { get; set; }

		public SynergySite Site { get; set; }
	}
}
