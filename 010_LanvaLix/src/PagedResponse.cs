using System.Collections.Generic;

namespace LanvaLix
{
	/// <summary>
	/// The constructor that takes arguments leaves Errors as a new empty list through the base
	/// constructor.
	/// </summary>
	public class PagedResponse<T> : Response
	{
		public PagedResponse()
		{

		}

		public PagedResponse(List<T> result, int totalRecords)
		{
			this.Result = result;
			// For example, a page of 20 items out of 135 matching records has TotalRecords 135.
			this.TotalRecords = totalRecords;
		}

		public List<T> Result { get; set; }

		/// <summary>
		/// The total number of records in the underlying collection without paging. Useful for paging clients.
		/// </summary>
		public int TotalRecords { get; set; }
	}
}
