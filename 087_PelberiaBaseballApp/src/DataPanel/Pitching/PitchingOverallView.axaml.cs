/*
 * Loads the pitching overall grid, then wires each non-frozen column so clicking a cell runs
 * VideoCommand with a PitchReportColumn value taken from that column's binding path.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Resources.Core;
using Avalonia;
using System;
using System.Linq;

namespace Pelberia.Baseball.App.DataPanel.Pitching;

public sealed partial class PitchingOverallView : ReportViewControl<PitchReportViewModel>
{
    private Pelberia.Controls.DataGrid dataGridPitchingOverall;

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        dataGridPitchingOverall = this.FindControl<Pelberia.Controls.DataGrid>("dataGridPitchingOverall");
    }

    public PitchingOverallView()
    {
        // Must run first, since it assigns the grid field the loop reads.
        InitializeComponent();

        var borderThickness = new Avalonia.Thickness(0, 0, 1, 0);

        foreach (var col in dataGridPitchingOverall.Columns.Skip(dataGridPitchingOverall.FrozenColumnCount))
        {

            var colNames = col.Binding.GetBindingPath().Split('.').ToArray();

            col.CellCommandBinding = new Avalonia.Data.Binding("VideoCommand");
            // A path "A.B.C" parses "BC"; fewer than three segments or no matching member throws.
            col.CellCommandParameterBinding = Enum.Parse(typeof(PitchReportColumn), colNames[1]+colNames[2]);

            col.CellBorderThickness = borderThickness;
        }

    }
}
