using System;
using System.Collections.Generic;

using LanvaLix.Sport;

namespace LanvaLix.Security
{
	/// <summary>
	/// A user account as the security API returns it: name, team and league, the scopes it is
	/// granted, its type and whether it is an administrator.
	/// </summary>
	public class User : ApiEntity
	{
		public string Username { get; set; }

		public string First { get; set; }

		public string Last { get; set; }

		public TeamRef Team { get; set; }

		public MonikerRef League { get; set; }

		public List<string> Scope { get; set; }

		public UserType Type { get; set; }

		public bool Admin { get; set; }

		public DateTime Created { get; set; }

		public DateTime Expires { get; set; }
	}
}
