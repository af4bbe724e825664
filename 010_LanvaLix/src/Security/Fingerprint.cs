using System.Collections.Generic;

namespace LanvaLix.Security
{
	/// <summary>
	/// A device fingerprint: the application and its version, and the hashed fragments that make it
	/// up.
	/// </summary>
	public class Fingerprint
	{
		public string AppName { get; set; }

		public string AppVersion { get; set; }

		public Dictionary<string, string> Fragments { get; set; }
	}
}
