using Avalonia;

namespace Pelberia.Views;

/// <summary>
/// Base of the views shown by navigation: the view model follows the DataContext (and back), and
/// derived views react to it in OnViewModelChanged.
/// </summary>
public class NavigationViewBase<TViewModel> : ViewForBase<TViewModel> where TViewModel : class
{
    protected override bool SetAndRiseViewModelProperty(ref TViewModel field, TViewModel value)
    {
        if (ReferenceEquals(field, value)) return false;
        field = value;
        if (!ReferenceEquals(DataContext, value)) DataContext = value;
        return true;
    }

    protected override void OnDataContextChanged(System.EventArgs e)
    {
        base.OnDataContextChanged(e);
        if (DataContext is TViewModel viewModel) ViewModel = viewModel;
    }
}
