/*
 * A user control whose constructor builds its visual content by loading the control's paired XAML
 * markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Pelberia.Baseball.App.Practice;

public partial class AtBatCombinedViewForBattingPracticeControl : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public AtBatCombinedViewForBattingPracticeControl()
    {
        // The markup's elements exist only after this load runs.
        InitializeComponent();
    }
}
