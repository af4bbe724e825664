/*
 * Supplies the play-type tag view models as one read-only collection over IDataFilter.
 */
using System.Collections.Generic;
using TelvaRia.Model.DataFilters;

namespace TelvaRia.Core.ViewModels.Tags.PlayTypes;

public interface IPlayTypesTagsViewModelFactory
{
    IReadOnlyCollection<ITagsViewModel<IDataFilter>> GetPlayTypeTagViewModels();
}
