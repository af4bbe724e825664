/*
 * Wires both pitch grids so clicking a non-frozen cell runs VideoCommand with that column's report
 * column as parameter. The markup must load first so the grid lookups resolve.
 */
using Avalonia.Controls;
using System;
using System.Linq;
using Avalonia;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.Styling;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;

namespace Pelberia.Baseball.App.DataPanel.BasicStats;

public sealed partial class BSChildPitches : ReportViewControl<BasicStatsReportViewModel>
{
    private void InitializeComponent(bool loadXaml = true) => AvaloniaXamlLoader.Load(this);
    /// <summary>
    /// Looks the grid up by name on every access; the null-forgiving operator assumes the markup
    /// defines it.
    /// </summary>
    private Pelberia.Controls.DataGrid dataGrid1 => this.FindControl<Pelberia.Controls.DataGrid>("dataGrid1")!;
    private Pelberia.Controls.DataGrid dataGrid2 => this.FindControl<Pelberia.Controls.DataGrid>("dataGrid2")!;

	public BSChildPitches()
	{
		InitializeComponent(true);

		var frozenColumnBorderThickness = new Thickness(0, 0, 1, 0);
		// Leading frozen columns are skipped and keep no command or border.
		foreach (var column in dataGrid1.Columns.Skip(dataGrid1.FrozenColumnCount))
		{
			// The third dot-separated binding-path segment names the report column: "A.B.C" gives
			// "C", and Enum.Parse throws unless it is a BasicStatsReportColumn name.
			var path = column.Binding.GetBindingPath().Split('.').ToArray();
			column.CellCommandBinding = new Binding("VideoCommand");
			column.CellCommandParameterBinding = Enum.Parse(typeof(BasicStatsReportColumn), path[2] ?? "");
			// Only a right border of 1 is drawn, separating adjacent cells.
			column.CellBorderThickness = frozenColumnBorderThickness;
		}

		foreach (var column in dataGrid2.Columns.Skip(dataGrid2.FrozenColumnCount))
		{
			var path = column.Binding.GetBindingPath().Split('.').ToArray();
			column.CellCommandBinding = new Binding("VideoCommand");
			column.CellCommandParameterBinding = Enum.Parse(typeof(BasicStatsReportColumn), path[2] ?? "");
			column.CellBorderThickness = frozenColumnBorderThickness;
		}
	}
}
