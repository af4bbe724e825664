using TelvaRia.Model.DataFilters;

namespace TelvaRia.Core.ViewModels.Tags.PlayTypes;

/// <summary>
/// A play type tag view model; the play types selection collects all registered ones.
/// </summary>
public interface IPlayTypeTagsViewModel<out TFilterModel> : ITagsViewModel<TFilterModel>
    where TFilterModel : IDataFilter
{
}
