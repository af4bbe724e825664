using System;

namespace LanvaLix
{
	/// <summary>
	/// Interface for querying data
	/// </summary>
	public interface IApiEntity : IDocument
	{
		/// <summary>
		/// Updated is the last modification time of the record.
		/// </summary>
		DateTime Updated { get; set; }

		/// <summary>
		/// Reference to the user who created the document.
		/// </summary>
		OwnerRef Owner { get; set; }

		/// <summary>
		/// Flag describing if the document should be exposed via this api.
		/// A document that is only used internally should not have this property set to true.
		/// </summary>
		bool Internal { get; set; }
	}
}
