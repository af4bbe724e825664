using Avalonia.Controls;

namespace Pelberia.Baseball.App.Practice;

public sealed partial class BullpenGroupsControl : UserControl
{
    public BullpenGroupsControl()
    {
        // Loads the markup's list and styles; without it the control shows nothing.
        this.InitializeComponent();
    }
}
