/*
 * Loads the fielding grid from XAML, then binds every non-frozen column's cell command to the view
 * model's VideoCommand, passing a FieldingReportColumn value taken from the column's binding path.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System;
using System.Linq;
using Avalonia;
using Avalonia.Data;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;

namespace Pelberia.Baseball.App.DataPanel.Fielding;

public sealed partial class FieldingFlareView : ReportViewControl<FieldingReportViewModel>
{
    private Pelberia.Controls.DataGrid dataGridFieldingFlare;

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        dataGridFieldingFlare = this.FindControl<Pelberia.Controls.DataGrid>("dataGridFieldingFlare");
    }

    public FieldingFlareView()
    {
        InitializeComponent();

        // DG column borders
        var cellBorderThickness = new Thickness(0, 0, 1, 0);

        // Frozen leading columns are skipped, so they get no command or right border.
        foreach (var column in dataGridFieldingFlare.Columns.Skip(dataGridFieldingFlare.FrozenColumnCount))
        {
            var names = column.Binding.GetBindingPath().Split('.');
            column.CellCommandBinding = new Binding("VideoCommand");
            // Path segments 1 and 2 must join into a FieldingReportColumn name, so "A.B.C" yields
            // "BC". A path with fewer than three segments or no matching name throws during
            // construction.
            column.CellCommandParameterBinding = Enum.Parse(typeof(FieldingReportColumn), names[1] + names[2]);
            column.CellBorderThickness = cellBorderThickness;
        }
    }
}
