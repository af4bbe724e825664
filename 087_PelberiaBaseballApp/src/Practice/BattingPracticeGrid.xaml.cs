/*
 * Code-behind for a user control with no state or behavior of its own; all its content comes from
 * XAML loaded when it is constructed.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Configuration;
using Pelberia.Baseball.Controls;
using static Pelberia.Baseball.Model.Constants;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Security;

namespace Pelberia.Baseball.App.Practice;

public partial class BattingPracticeGrid : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public BattingPracticeGrid()
    {
        InitializeComponent();
    }
}
