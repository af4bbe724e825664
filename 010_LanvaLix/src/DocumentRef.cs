namespace LanvaLix
{
	/// <summary>
	/// Represents a cross reference a document that resides either in the same or another collection in the same database.
	/// </summary>
	/// <remarks>
	/// There are two types of relations, inline and linked.
	/// An inline relation, or a document relation, exists when the other document resides in the same collection. In that case only one field is set, the Id.
	/// Linked relations reside on other collections, or in other databases and for that reason is also identified by the iid of the target document.
	/// See IDocument for more information.
	/// </remarks>
	public class DocumentRef
	{
		public DocumentRef()
		{

		}

		/// <summary>
		/// Sets only Id, which suits an inline reference; Iid stays 0 until set.
		/// </summary>
		public DocumentRef(string id)
		{
			this.Id = id;
		}

		public string Id { get; set; }
		public uint Iid { get; set; }
		/// <summary>
		/// For example, Id "a1" with Iid 5 prints "id: a1, iid: 5"; a null Id prints as empty.
		/// </summary>
		public override string ToString()
		{
			return $"id: {this.Id}, iid: {this.Iid}";
		}
	}
}
