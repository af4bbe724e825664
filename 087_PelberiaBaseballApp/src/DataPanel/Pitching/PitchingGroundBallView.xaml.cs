/*
 * Loads the ground-ball grid from markup, then wires each unfrozen column so a cell click runs the
 * row's VideoCommand with a PitchReportColumn built from the column's binding path, and gives each
 * cell a right-hand border.
 */
using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;

namespace Pelberia.Baseball.App.DataPanel.Pitching;

public sealed partial class PitchingGroundBallView : ReportViewControl<PitchReportViewModel>
{
    private Pelberia.Controls.DataGrid dataGridPitchingGroundBall;

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        dataGridPitchingGroundBall = this.FindControl<Pelberia.Controls.DataGrid>("dataGridPitchingGroundBall");
    }

    public PitchingGroundBallView()
    {
        // Must run first, because the grid field is null until it is looked up here.
        InitializeComponent();

        var thickness = new global::Avalonia.Thickness(0, 0, 1, 0);

        foreach (var column in dataGridPitchingGroundBall.Columns.Skip(dataGridPitchingGroundBall.FrozenColumnCount))
        {
            var parts = column.Binding.GetBindingPath().Split('.').ToArray();

            column.CellCommandBinding = new global::Avalonia.Data.Binding("VideoCommand");
            // Joins the second and third path segments, so a path a.b.c parses the enum name bc; a
            // path with fewer than three segments, or a name with no matching member, throws.
            column.CellCommandParameterBinding = Enum.Parse(typeof(PitchReportColumn), parts[1] + parts[2]);
            column.CellBorderThickness = thickness;
        }
    }
}
