using System;
using System.Collections.Generic;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.View.Services;

/// <summary>
/// The view registered for each dialog view model type.
/// </summary>
public class DialogLocator : IDialogLocator
{
    private readonly Dictionary<Type, Type> _views = new();

    public void Register<TViewModel, TView>() where TViewModel : DialogViewModel
    {
        _views[typeof(TViewModel)] = typeof(TView);
    }

    public Type? GetDialogType(Type viewModelType)
    {
        return _views.TryGetValue(viewModelType, out var view) ? view : null;
    }

    public object? GetDialogFor<TViewModel>(TViewModel viewModel) where TViewModel : DialogViewModel
    {
        var view = GetDialogType(viewModel.GetType());
        return view == null ? null : Activator.CreateInstance(view, viewModel);
    }
}
