/*
 * Loads the XAML layout, then gives every non-frozen data grid column a cell command bound to
 * VideoCommand, with a BasicStatsReportColumn value taken from that column's binding path, plus a
 * right border.
 */
using System;
using System.Linq;
using Avalonia;
using Avalonia.Data;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Controls;

namespace Pelberia.Baseball.App.DataPanel.BasicStats;

public sealed partial class BSChildPitchResult : ReportViewControl<BasicStatsReportViewModel>
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);
    private Pelberia.Controls.DataGrid dataGrid => this.FindControl<Pelberia.Controls.DataGrid>("dataGrid")!;

	public BSChildPitchResult()
	{
		InitializeComponent();

		Thickness thicknessAdditionalBorder = new Thickness(0, 0, 1, 0);

		// Add commands to non-fixed columns
		foreach (var column in dataGrid.Columns.Skip(dataGrid.FrozenColumnCount))
		{
			string[] pathParts = column.Binding.GetBindingPath().Split('.').ToArray();
			column.CellCommandBinding = new Binding("VideoCommand");
			// The third segment of the binding path gets a "PitchResult" prefix and is parsed as
			// an enum name, so "a.b.Strike" gives PitchResultStrike. Enum.Parse throws if no such
			// member exists.
			column.CellCommandParameterBinding = Enum.Parse(typeof(BasicStatsReportColumn), $"PitchResult{pathParts[2]}");
			column.CellBorderThickness = thicknessAdditionalBorder;
		}
	}
}
