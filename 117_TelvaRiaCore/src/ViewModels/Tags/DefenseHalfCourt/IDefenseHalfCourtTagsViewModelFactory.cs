/*
 * Supplies the half-court defense tag view models as one read-only collection over IDataFilter.
 */
using System.Collections.Generic;
using TelvaRia.Model.DataFilters;

namespace TelvaRia.Core.ViewModels.Tags.DefenseHalfCourt;

public interface IDefenseHalfCourtTagsViewModelFactory
{
    IReadOnlyCollection<ITagsViewModel<IDataFilter>> GetTagViewModels();
}
