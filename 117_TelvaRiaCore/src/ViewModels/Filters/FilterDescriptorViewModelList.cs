/*
 * A fixed, read-only collection of filter descriptor view models. It copies its items into an
 * array when it is built and offers one shared empty instance through Empty().
 */
namespace TelvaRia.Core.ViewModels.Filters
{
	using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
	using Leaderboards;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;

	public class FilterDescriptorViewModelList : IReadOnlyCollection<FilterDescriptorViewModel>
	{
		/// <summary>
		/// Empty() hands out this same instance every time. That is possible because the type
		/// exposes no way to add or remove items.
		/// </summary>
		private static readonly FilterDescriptorViewModelList _empty = new FilterDescriptorViewModelList();
		private readonly IReadOnlyCollection<FilterDescriptorViewModel> _innerArray;

		public int Count => _innerArray.Count;

		public FilterDescriptorViewModelList()
		{
			_innerArray = new FilterDescriptorViewModel[] { };
		}

		public FilterDescriptorViewModelList(IEnumerable<FilterDescriptorViewModel> items)
		{
			// ToArray enumerates the source once and takes a snapshot, so later changes to the
			// source are not seen. A null source throws ArgumentNullException.
			_innerArray = items.ToArray();
		}

		public static FilterDescriptorViewModelList Empty()
		{
			return _empty;
		}

		public IEnumerator<FilterDescriptorViewModel> GetEnumerator()
		{
			return _innerArray.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _innerArray.GetEnumerator();
		}
	}
}
