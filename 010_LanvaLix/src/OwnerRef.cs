namespace LanvaLix
{
	/// <summary>
	/// Reference to the user who created a record, plus the team that user was last logged in to.
	/// </summary>
	public class OwnerRef : DocumentRef
	{
		/// <summary>
		/// Team the user is currently, or last was, logged in to
		/// </summary>
		public DocumentRef Team { get; set; }
	}
}
