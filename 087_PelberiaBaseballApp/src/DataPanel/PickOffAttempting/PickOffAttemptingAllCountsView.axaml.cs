/*
 * Loads the XAML layout, finds the grid, then wires every column after the frozen ones so that
 * clicking a cell runs the row's VideoCommand with an enum value taken from the column's binding
 * path, and gives each such column a right-only border.
 */
using Avalonia.Markup.Xaml;
using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Controls;

namespace Pelberia.Baseball.App.DataPanel.PickOffAttempting;

public sealed partial class PickOffAttemptingAllCountsView : ReportViewControl<PickoffAttemptReportViewModel>
{
    private Pelberia.Controls.DataGrid dataGridPickOffAttemptingAllCounts;

    /// <summary>
    /// The XAML must be loaded before FindControl can find the named grid, and the constructor
    /// reads the field set here.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        dataGridPickOffAttemptingAllCounts = this.FindControl<Pelberia.Controls.DataGrid>("dataGridPickOffAttemptingAllCounts");
    }

    public PickOffAttemptingAllCountsView()
    {
        InitializeComponent();

        var dataGrid = this.dataGridPickOffAttemptingAllCounts;
        var borderThickness = new Thickness(0, 0, 1, 0);

        // Skip drops the first FrozenColumnCount columns, so those columns get no command or
        // border.
        foreach (var column in dataGrid.Columns.Skip(dataGrid.FrozenColumnCount))
        {
            var path = column.Binding.GetBindingPath().Split('.');
            column.CellCommandBinding = new Binding("VideoCommand");
            // For "A.B" the second segment is parsed and for "A.B.C" the third; any other segment
            // count throws.
            column.CellCommandParameterBinding = path.Count() switch
            {
                2 => Enum.Parse<PickoffAttemptReportColumn>(path[1] ?? ""),
                3 => Enum.Parse<PickoffAttemptReportColumn>(path[2] ?? ""),
                _ => throw new NullReferenceException()
            };
            column.CellBorderThickness = borderThickness;
        }
    }
}
