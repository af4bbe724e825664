using Avalonia.Controls;

namespace Pelberia.Editor.View.Controls;

public partial class OfflineIndicator : UserControl
{
    /// <summary>
    /// Exactly one of three icons shows; Offline only when neither IsOnline nor ForceOffline is
    /// true.
    /// </summary>
    public OfflineIndicator()
    {
        InitializeComponent();
    }
}
