/*
 * ReactiveUI view base whose ViewModel setter leaves storage and notification to subclasses and
 * calls OnViewModelChanged only when the subclass reports a change. The untyped IViewFor property
 * casts, so a value of another type throws.
 */
using Avalonia.Controls;
using ReactiveUI;

namespace Pelberia.Views;

public abstract class ViewForBase<TViewModel> : UserControl, IViewFor<TViewModel> where TViewModel : class
{
    private TViewModel _viewModel;

    public virtual TViewModel ViewModel
    {
        get => _viewModel;
        set
        {
            if (SetAndRiseViewModelProperty(ref _viewModel, value)) OnViewModelChanged();
        }
    }

    protected abstract bool SetAndRiseViewModelProperty(ref TViewModel field, TViewModel value);

    protected virtual void OnViewModelChanged()
    {
    }

    object IViewFor.ViewModel
    {
        set => ViewModel = (TViewModel)value;
        get => ViewModel;
    }
}
