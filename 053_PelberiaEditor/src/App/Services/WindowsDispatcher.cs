/*
 * Adapts the editor's dispatcher contract to Avalonia's UI-thread dispatcher, so view-model code
 * can queue or run work on the UI thread.
 */
using Avalonia.Threading;
using Pelberia.Editor.Services.Interfaces;
using System;
using System.Threading.Tasks;

namespace Pelberia.Editor.App.Services;

public class WindowsDispatcher : Pelberia.Editor.Services.Interfaces.IDispatcher
{
    #region Properties

    private static Dispatcher Dispatcher => Dispatcher.UIThread;

    #endregion

    #region Methods

    public void BeginInvoke(Action a)
    {
        // Queues the action and returns at once without waiting for it to run.
        Dispatcher.Post(a);
    }

    public bool CheckAccess()
    {
        return Dispatcher.CheckAccess();
    }

    public void Invoke(Action a)
    {
        Dispatcher.Invoke(a);
    }

    public Task InvokeAsync(Action a)
    {
        // GetTask turns Avalonia's dispatcher operation into a plain Task.
        return Dispatcher.InvokeAsync(a).GetTask();
    }

    public Task InvokeAsync(Func<Task> a)
    {
        return Dispatcher.InvokeAsync(a);
    }

    #endregion
}
