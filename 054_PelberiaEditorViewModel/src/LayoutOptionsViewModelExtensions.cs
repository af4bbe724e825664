/*
 * Binds a boolean view model property to a boolean stored in layout options. The stored value,
 * read with false as the fallback, is copied into the view model once. After that, each change to
 * the view model property is written back and saved to settings. MapIsPinnedTo applies this to a
 * dialog's IsPinned.
 */
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.ViewModel.Main;
using System.Linq.Expressions;
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Client;
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.ViewModel;

public static class LayoutOptionsViewModelExtensions
{
    public static IDisposable MapIsPinnedTo(
        this LayoutOptionsViewModel layoutOptions,
        DialogViewModel dialog,
        Expression<Func<LayoutOptionsViewModel, bool>> storageProperty)
    {
        return layoutOptions.MapProperty(dialog, x => x.IsPinned, storageProperty);
    }

    public static IDisposable MapProperty<T>(
        this LayoutOptionsViewModel layoutOptions,
        T viewModel,
        Expression<Func<T, bool>> viewModelProperty,
        Expression<Func<LayoutOptionsViewModel, bool>> storageProperty)
        where T : ReactiveViewModel
    {
        var storagePropertyName = layoutOptions.ResolveProperty(storageProperty, out var storagePropertyInfo);
        var storageValue = layoutOptions.GetValue<bool>(storagePropertyInfo, false);

        var viewModelPropertyName = layoutOptions.ResolveProperty(viewModelProperty, out var viewModelPropertyInfo);
        viewModel.SetPropertyValue(viewModelPropertyName, storageValue);

        return viewModel
            .WhenAnyValue(viewModelProperty)
            .Skip(1)
            .Subscribe((isPinned) =>
            {
                layoutOptions.SetPropertyValue(storagePropertyName, isPinned);
                layoutOptions.SaveToSettings();
            });
    }
}
