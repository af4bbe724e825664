using System;

namespace LanvaLix.Security
{
	/// <summary>
	/// What a session may do: the user and customer it belongs to, the scopes it is granted, the
	/// site it was opened from and when.
	/// </summary>
	public class SessionAccess
	{
		public uint CustomerID { get; set; }

		public string UserId { get; set; }

		public string[] Scope { get; set; }

		public SynergySite? Site { get; set; }

		public DateTime Created { get; set; }
	}
}
