/*
 * Loads the XAML grid and makes each non-frozen column's cells run the row's VideoCommand, passing
 * an enum value built from that column's binding path.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System;
using System.Linq;
using Avalonia;
using Avalonia.Data;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;

namespace Pelberia.Baseball.App.DataPanel.Hitting;

public sealed partial class HittingOverallView : ReportViewControl<HittingApproachReportLineViewModel>
{
    private Pelberia.Controls.DataGrid dataGridHittingOverall;

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        dataGridHittingOverall = this.FindControl<Pelberia.Controls.DataGrid>("dataGridHittingOverall");
    }

    public HittingOverallView()
    {
        // This must run first so dataGridHittingOverall is set before its columns are read.
        InitializeComponent();

        var thickness = new Thickness(0, 0, 1, 0);
        foreach (var column in dataGridHittingOverall.Columns.Skip(dataGridHittingOverall.FrozenColumnCount))
        {
            var keys = column.Binding.GetBindingPath().Split('.').ToArray();
            column.CellCommandBinding = new Binding("VideoCommand");
            // A path "a.B.C" gives "BC". Paths need three or more segments, and Enum.Parse throws
            // if there is no matching member.
            column.CellCommandParameterBinding = Enum.Parse<HittingApproachReportColumn>(keys[1] + keys[2]);
            column.CellBorderThickness = thickness;
        }
    }
}
