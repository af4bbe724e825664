/*
 * Loads the grid from XAML. For each non-frozen column, it routes cell clicks to VideoCommand,
 * passes the BallInPlayReportColumn named by the column's binding path, and adds a right-hand cell
 * border.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia;
using Avalonia.Data;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Controls;
using DataGridColumn = Pelberia.Controls.DataGridColumn;
using System;
using System.Linq;

namespace Pelberia.Baseball.App.DataPanel.BallInPlay;

public sealed partial class BallInPlayOverallView : ReportViewControl<BallInPlayReportViewModel>
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);
    private Pelberia.Controls.DataGrid dataGridBallInPlayOverall => this.FindControl<Pelberia.Controls.DataGrid>("dataGridBallInPlayOverall")!;

    public BallInPlayOverallView()
    {
        InitializeComponent();
        
        var cellBorderThickness = new Thickness(0, 0, 1, 0);

        foreach (DataGridColumn column in dataGridBallInPlayOverall.Columns.Skip(dataGridBallInPlayOverall.FrozenColumnCount))
        {
            var columnNameParts = column.Binding.GetBindingPath().Split('.').ToArray();
            column.CellCommandBinding = new Binding("VideoCommand");
            // The binding path needs a second dot-separated segment that names a
            // BallInPlayReportColumn member. A shorter path throws IndexOutOfRangeException, and
            // an unknown name makes Enum.Parse throw, so construction fails.
            column.CellCommandParameterBinding = Enum.Parse(typeof(BallInPlayReportColumn), columnNameParts[1]);
            column.CellBorderThickness = cellBorderThickness;
        }
    }
}
