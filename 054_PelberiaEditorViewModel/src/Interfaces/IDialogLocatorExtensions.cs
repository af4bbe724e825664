/*
 * Extension methods that ask an IDialogLocator for the view type registered for a view model and
 * test whether that type is assignable to a given view type; the instance overloads pass the
 * runtime type, not the generic argument.
 */
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.ViewModel.Interfaces;

public static class IDialogLocatorExtensions
{
    public static Type GetDialogType<TViewModel>(this IDialogLocator dialogLocator, TViewModel viewModel) where TViewModel : DialogViewModel
    {
        return dialogLocator.GetDialogType(viewModel.GetType());
    }

    public static bool IsDialogTypeOf<TView>(this IDialogLocator dialogLocator, Type viewModelType)
    {
        var dialogType = dialogLocator.GetDialogType(viewModelType);
        // Passes when TView is the resolved type itself, a base class of it or an interface it
        // implements.
        return typeof(TView).IsAssignableFrom(dialogType);
    }

    public static bool IsDialogTypeOf<TView, TViewModel>(this IDialogLocator dialogLocator, TViewModel viewModel) where TViewModel : DialogViewModel
    {
        return dialogLocator.IsDialogTypeOf<TView>(viewModel.GetType());
    }
}
