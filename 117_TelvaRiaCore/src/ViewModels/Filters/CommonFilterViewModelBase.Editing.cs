using ReactiveUI;
using TelvaRia.Model.DataFilters;

namespace TelvaRia.Core.ViewModels.Filters;

/// <summary>
/// The edit cycle of a filter panel: opening begins an edit of the model, Apply commits and
/// publishes it, Cancel (or leaving the panel) rolls it back.
/// </summary>
public abstract partial class CommonFilterViewModelBase<TFilterModel>
{
    private bool _isEditing;

    protected virtual void ModelBeginEdit()
    {
        Model.BeginEdit();
        _isEditing = true;
    }

    protected virtual void ApplyFilter()
    {
        // The edit is committed before the filter is sent, so listeners read the final values.
        Model.EndEdit();
        _isEditing = false;

        HideFilter();

        StateProvider.ApplyFilter.Send(Model);

        this.RaisePropertyChanged(nameof(ShortSummary));
    }

    protected virtual void CancelFilter()
    {
        CancelEdit();
        HideFilter();
    }

    protected virtual void ResetFilter()
    {
        Model.Reset();
        this.RaisePropertyChanged(nameof(ShortSummary));
    }

    public virtual void ClearFilter()
    {
        Model.Clear();
        this.RaisePropertyChanged(nameof(ShortSummary));
    }

    /// <summary>Leaving the panel without applying drops the pending changes.</summary>
    public virtual void OnNavigatedFrom()
    {
        CancelEdit();
    }

    private void CancelEdit()
    {
        if (_isEditing)
        {
            Model.CancelEdit();
            _isEditing = false;
        }
    }
}
