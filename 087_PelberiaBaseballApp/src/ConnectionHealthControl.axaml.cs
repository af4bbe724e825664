using Avalonia.Controls;

namespace Pelberia.Baseball.App;

public sealed partial class ConnectionHealthControl : UserControl
{
    public ConnectionHealthControl()
    {
        // The Retry and Cancel buttons bind to RetryCommand and CancelCommand on the supplied
        // DataContext.
        InitializeComponent();
    }
}
