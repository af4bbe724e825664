/*
 * Maps dialog view model types to view types: register a pair, look up the view type for a view
 * model type, or get a view for an instance; both lookups may return null.
 */
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.ViewModel.Interfaces
{
	public interface IDialogLocator
    {
        object? GetDialogFor<TViewModel>(TViewModel viewModel) where TViewModel : DialogViewModel;

        void Register<TViewModel, TView>() where TViewModel : DialogViewModel;
        Type? GetDialogType(Type viewModelType);
    }
}
