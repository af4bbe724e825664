using Avalonia.Controls;
using Avalonia.Layout;

namespace Pelberia.Baseball.App.Practice;

public partial class AtBatCombinedViewForBullpenControl : UserControl
{
    public AtBatCombinedViewForBullpenControl()
    {
        // Loads the markup, whose reflection bindings expect PitchesWrappers on DataContext.
        InitializeComponent();
    }
}
