/*
 * Loads the ball-in-play out grid from XAML and makes each non-frozen column's cells invoke
 * VideoCommand, passing that column's enum value.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System;
using System.Linq;
using Avalonia;
using Avalonia.Data;
using Pelberia.Controls;

namespace Pelberia.Baseball.App.DataPanel.BallInPlay;

public sealed partial class BallInPlayOutView : ReportViewControl<Core.ViewModels.DataPanel.BallInPlayReportViewModel>
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);
    /// <summary>
    /// Looks the grid up by name on every access, so it only works after the XAML is loaded.
    /// </summary>
    private Pelberia.Controls.DataGrid dataGridBallInPlayOut => this.FindControl<Pelberia.Controls.DataGrid>("dataGridBallInPlayOut")!;

    public BallInPlayOutView()
    {
        // Must run before the loop, or the grid lookup finds nothing.
        InitializeComponent();

        foreach (Pelberia.Controls.DataGridColumn column in dataGridBallInPlayOut.Columns.Skip(dataGridBallInPlayOut.FrozenColumnCount))
        {
            // Each path needs at least two dot-separated segments, and the second must name a
            // BallInPlayReportColumn member for the parse below to succeed.
            string[] bindingPaths = column.Binding.GetBindingPath().Split('.').ToArray();

            column.CellCommandBinding = new Binding("VideoCommand");
            column.CellCommandParameterBinding = Enum.Parse(typeof(Pelberia.Baseball.Model.DataPanel.BallInPlayReportColumn), bindingPaths[1] ?? "");
            column.CellBorderThickness = new Thickness(0, 0, 1, 0);
        }
    }
}
