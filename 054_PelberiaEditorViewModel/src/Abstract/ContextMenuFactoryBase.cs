/*
 * Base for factories that build context menu items and must close the menu once an item has acted.
 * It holds an optional close callback and wraps plain actions or commands so that the callback
 * runs after them.
 */
using System;
using System.Windows.Input;
using Pelberia.Editor.Mvvm;

namespace Pelberia.Editor.ViewModel.Abstract;

public abstract class ContextMenuFactoryBase
{
    /// <summary>
    /// May be null, in which case CloseRequest does nothing.
    /// </summary>
    private readonly Action? _closeRequest;

    protected readonly IMvvmManager MvvmManager;

    protected ContextMenuFactoryBase(IMvvmManager mvvmManager, Action? closeRequest)
    {
        MvvmManager = mvvmManager;
        _closeRequest = closeRequest;
    }

    protected void CreateWithClose(Action action)
    {
        // The close runs only after the action returns, so an action that throws leaves the menu
        // open.
        action.Invoke();
        CloseRequest();
    }

    protected ICommand CreateCommandWithClose<T>(ICommand fromCommand)
    {
        // Returns a new command from CreateCommandWithAfterAction with CloseRequest as the after
        // action. T is passed through as that helper's type argument.
        return fromCommand.CreateCommandWithAfterAction<T>(MvvmManager, CloseRequest);
    }

    protected ICommand CreateCommandWithClose(ICommand fromCommand)
    {
        return fromCommand.CreateCommandWithAfterAction(MvvmManager, CloseRequest);
    }

    protected void CloseRequest()
    {
        _closeRequest?.Invoke();
    }
}
