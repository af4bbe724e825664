using System.Diagnostics.CodeAnalysis;

namespace LanvaLix
{
	/// <summary>
	/// A DocumentRef that have some extra fields
	/// </summary>
	public class MonikerRef : DocumentRef
	{
		/// <summary>
		/// Name and Abbr are extra copies of the target's fields and are not updated by anything
		/// here if the target changes.
		/// </summary>
		public string Name { get; set; }
		public string Abbr { get; set; }
	}
}
