/*
 * Loads the pitching grid from XAML, then makes each non-frozen column's cells run VideoCommand,
 * passing a PitchReportColumn parsed from that column's binding path.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Avalonia.VisualTree;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using System.Linq;

namespace Pelberia.Baseball.App.DataPanel.Pitching;

public sealed partial class PitchingFlareAndPopupView : ReportViewControl<PitchReportViewModel>
{
    private Pelberia.Controls.DataGrid dataGridPitchingFlareAndPopup;

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        dataGridPitchingFlareAndPopup = this.FindControl<Pelberia.Controls.DataGrid>("dataGridPitchingFlareAndPopup");
    }

    public PitchingFlareAndPopupView()
    {
        // Must run first, because the loop reads the grid field that this call assigns.
        InitializeComponent();

        var rowBorderThickness = new Thickness(0.0, 0.0, 1.0, 0.0);
        foreach (var column in dataGridPitchingFlareAndPopup.Columns.Skip(dataGridPitchingFlareAndPopup.FrozenColumnCount))
        {
            var bindPath = column.Binding.GetBindingPath().Split('.').ToArray();
            column.CellCommandBinding = new Binding("VideoCommand");
            // The enum name joins the second and third path segments, so "A.B.C" gives "BC";
            // Enum.Parse throws if the path has fewer than three parts or no member matches.
            column.CellCommandParameterBinding = System.Enum.Parse(
                typeof(PitchReportColumn),
                bindPath[1] + bindPath[2]);
            // Each of these cells gets only a 1-unit right border.
            column.CellBorderThickness = rowBorderThickness;
        }
    }
}
