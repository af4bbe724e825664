/*
 * Loads the XAML grid and sets up each column after the frozen ones so that clicking a cell runs
 * the data context's VideoCommand, passing a BasicStatsReportColumn value for that column, and
 * draws a right border on those cells.
 */
using Avalonia.Controls;
using Avalonia;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Resources;
using Pelberia.Controls;
using System;
using System.Linq;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.DataPanel.BasicStats;

namespace Pelberia.Baseball.App.DataPanel.BasicStats;

public sealed partial class BSChildBipResult : ReportViewControl<BasicStatsReportViewModel>
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);
    private Pelberia.Controls.DataGrid dataGrid => this.FindControl<Pelberia.Controls.DataGrid>("dataGrid")!;

    public BSChildBipResult()
    {
        InitializeComponent();

        var border = new Avalonia.Thickness(0, 0, 1, 0);

        // Frozen leading columns are skipped, so they get no command or border.
        foreach (var column in dataGrid.Columns.Skip(dataGrid.FrozenColumnCount))
        {
            var props = column.Binding.GetBindingPath().Split('.').ToArray();

            column.CellCommandBinding = new Binding("VideoCommand");
            // The binding path needs at least three dot-separated parts, so a path like X.Y.Single
            // gives BipResultSingle; Enum.Parse throws if that name is not a member.
            column.CellCommandParameterBinding = Enum.Parse(typeof(BasicStatsReportColumn), $"{nameof(BasicStatsReportRows.BipResult)}{props[2]}");
            column.CellBorderThickness = border;
        }
    }
}
