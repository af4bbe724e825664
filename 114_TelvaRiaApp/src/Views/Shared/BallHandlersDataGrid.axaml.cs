/*
 * User control that loads its XAML markup on construction, then calls the string-taking
 * InitializeComponent overload.
 */
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.VisualTree;
using ReactiveUI;
using Serilog;

namespace TelvaRia.App.Views.Shared
{
public class BallHandlersDataGrid : PlayersUserControl
{
    public BallHandlersDataGrid()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        this.InitializeComponent("BallHandlersDataGridControl");
    }
}
}
