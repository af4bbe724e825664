using System.Collections.Generic;

namespace LanvaLix
{
	/// <summary>
	/// Paging without a total count; clients keep asking for pages while HasNext is true.
	/// </summary>
	public class PagedResponseNoCount<T> : Response
	{
		public PagedResponseNoCount()
		{

		}

		public PagedResponseNoCount(List<T> result, bool hasNext)
		{
			this.Result = result;
			this.HasNext = hasNext;
		}

		public List<T> Result { get; set; }

		/// <summary>
		/// Indicates wether the current page contains the last record of the target collection or not.
		/// </summary>
		public bool HasNext { get; set; }
	}
}
