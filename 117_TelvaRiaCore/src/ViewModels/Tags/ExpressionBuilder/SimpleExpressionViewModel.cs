/*
 * A leaf expression node wrapping one filter. Its display name is the filter's summary, and it
 * never counts as empty.
 */
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Model.DataFilters;

namespace TelvaRia.Core.ViewModels.Tags.ExpressionBuilder;

public class SimpleExpressionViewModel : ExpressionViewModelBase
{
    public SimpleExpressionViewModel(ITagsStateProvider tagsStateProvider, IFilter filter, CompositeExpressionViewModel parent) : base(
        tagsStateProvider, parent)
    {
        // A null filter throws ArgumentException at construction, so every instance carries a
        // filter.
        Filter = filter ?? throw new ArgumentException("Filter can't be empty", nameof(filter));
    }

    public IFilter Filter { get; }

    public override string Name
    {
        get => Filter?.Summary;
        set { }
    }

    /// <summary>
    /// Because this is false, the visitor always keeps simple nodes.
    /// </summary>
    public override bool IsEmpty => false;
}
