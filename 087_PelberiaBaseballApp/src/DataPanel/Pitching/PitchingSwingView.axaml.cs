/*
 * Loads the grid from XAML, then wires each non-frozen column to the view model's VideoCommand,
 * passing a PitchReportColumn parsed from its binding path.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System.Linq;
using Avalonia;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataPanel;

namespace Pelberia.Baseball.App.DataPanel.Pitching;

public sealed partial class PitchingSwingView : ReportViewControl<PitchReportViewModel>
{
    private Pelberia.Controls.DataGrid dataGridPitchingSwing;

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        dataGridPitchingSwing = this.FindControl<Pelberia.Controls.DataGrid>("dataGridPitchingSwing");
    }

    public PitchingSwingView()
    {
        InitializeComponent();

        var thickness = new Thickness(0, 0, 1, 0);
        // Frozen leading columns are skipped and get no command or border.
        foreach (var column in dataGridPitchingSwing.Columns.Skip(dataGridPitchingSwing.FrozenColumnCount))
        {
            var s = column.Binding.GetBindingPath().Split('.').ToArray();
            column.CellCommandBinding = new Avalonia.Data.Binding("VideoCommand");
            // Joins path segments 1 and 2, so "A.B.C" parses "BC"; fewer than three segments or no
            // matching member throws.
            column.CellCommandParameterBinding = System.Enum.Parse(typeof(PitchReportColumn), s[1] + s[2]);
            column.CellBorderThickness = thickness;
        }
    }
}
