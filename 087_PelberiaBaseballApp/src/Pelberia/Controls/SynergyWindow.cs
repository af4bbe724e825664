using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Avalonia.Controls;

namespace Pelberia.Controls;

/// <summary>
/// The app's main window. A close first awaits every <see cref="ClosingAsync"/> handler in turn;
/// any handler that sets Cancel keeps the window open, otherwise the window then closes.
/// </summary>
public class SynergyWindow : Window
{
    private bool _closeConfirmed;
    private bool _isAskingHandlers;

    public event Func<object?, CancelEventArgs, Task>? ClosingAsync;

    protected override Type StyleKeyOverride => typeof(Window);

    protected override void OnClosing(WindowClosingEventArgs e)
    {
        base.OnClosing(e);
        if (e.Cancel || _closeConfirmed || ClosingAsync is null)
        {
            return;
        }

        // The close waits for the handlers; it is repeated once they all let it through.
        e.Cancel = true;
        if (!_isAskingHandlers)
        {
            _ = AskHandlersAndCloseAsync();
        }
    }

    private async Task AskHandlersAndCloseAsync()
    {
        _isAskingHandlers = true;
        try
        {
            var args = new CancelEventArgs();
            foreach (var handler in ClosingAsync!.GetInvocationList())
            {
                await ((Func<object?, CancelEventArgs, Task>)handler)(this, args);
                if (args.Cancel)
                {
                    return;
                }
            }

            _closeConfirmed = true;
            Close();
        }
        finally
        {
            _isAskingHandlers = false;
        }
    }
}
