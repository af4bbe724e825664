/*
 * Wraps a single tag data filter as its model and adds a ShowOperator flag that raises a change
 * notification only when its value changes.
 */
using ReactiveUI;
using TelvaRia.Model.DataFilters;
using Pelberia.Common;

namespace TelvaRia.Core.ViewModels.Tags;

public class TagDataFilterViewModel : ViewModelBase<ITagDataFilter>
{
    private bool _showOperator;

    public TagDataFilterViewModel(ITagDataFilter tagDataFilter)
    {
        Model = tagDataFilter;
    }

    public bool ShowOperator
    {
        get => _showOperator;
        set => this.RaiseAndSetIfChanged(ref _showOperator, value);
    }
}
