/*
 * Adds ToFilterDescriptorList, which copies any sequence of descriptor view models into a new
 * FilterDescriptorViewModelList.
 */
namespace TelvaRia.Core.ViewModels.Filters
{
	using Leaderboards;
	using System.Collections.Generic;

	public static class FilterDescriptorViewModelListExtensions
	{
		public static FilterDescriptorViewModelList ToFilterDescriptorList(this IEnumerable<FilterDescriptorViewModel> items)
		{
			return new FilterDescriptorViewModelList(items);
		}
	}
}
