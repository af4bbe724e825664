/*
 * Builds the overall baserunning grid view: after loading markup and finding the grid, it binds
 * each non-frozen column's cells to VideoCommand, passing a report-column value from the column's
 * binding path, with a right border.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Controls;
using System;
using System.Linq;

namespace Pelberia.Baseball.App.DataPanel.Baserunning;

public class BaserunningOverallView : ReportViewControl<BaserunningReportViewModel>
{
    internal Pelberia.Controls.DataGrid dataGridOverall;

    public BaserunningOverallView ()
    {
        // Must run before the loop because it assigns dataGridOverall.
        InitializeComponent ();

        var columnSpan = new Thickness (0, 0, 1, 0);

        // Frozen leading columns get no command or border.
        foreach (var column in dataGridOverall.Columns.Skip (dataGridOverall.FrozenColumnCount))
        {
            var split = column.Binding.GetBindingPath ().Split ('.').ToArray ();
            column.CellCommandBinding = new Binding ("VideoCommand");
            // Joins the second and third path segments, so "A.Steals.Total" parses as StealsTotal;
            // Enum.Parse throws on an unknown name.
            column.CellCommandParameterBinding = Enum.Parse (typeof (BaserunningReportColumn), split [1] + split [2]);
            column.CellBorderThickness = columnSpan;
        }
    }

    public void InitializeComponent (bool loadXaml = true)
    {
        if (loadXaml)
            global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load (this);
        var nameScope = this.FindNameScope ();
        // Stays null if there is no name scope.
        dataGridOverall = nameScope?.Find<Pelberia.Controls.DataGrid> ("dataGridOverall");
    }
}
