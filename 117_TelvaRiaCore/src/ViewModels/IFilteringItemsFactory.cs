/*
 * Creates the full sets of filter view models and tag view models, both typed over IDataFilter and
 * returned read-only.
 */
using System.Collections.Generic;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Core.ViewModels.Tags;
using TelvaRia.Model.DataFilters;

namespace TelvaRia.Core.ViewModels;

public interface IFilteringItemsFactory
{
    IReadOnlyCollection<IFilterViewModel<IDataFilter>> CreateFilterViewModels();

    IReadOnlyCollection<ITagsViewModel<IDataFilter>> CreateTagViewModels();
}
