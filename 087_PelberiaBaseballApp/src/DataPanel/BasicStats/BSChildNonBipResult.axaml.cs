/*
 * Loads the control's layout, then wires each scrolling grid column so that clicking a cell runs
 * the data context's VideoCommand with a report-column enum value for that column.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System;
using System.Linq;
using Avalonia;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Resources;

namespace Pelberia.Baseball.App.DataPanel.BasicStats
{
	public sealed partial class BSChildNonBipResult : ReportViewControl<BasicStatsReportViewModel>
	{
	    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);
	    private Pelberia.Controls.DataGrid dataGrid => this.FindControl<Pelberia.Controls.DataGrid>("dataGrid")!;

		public BSChildNonBipResult()
		{
			InitializeComponent();

			var tableCellBorderThickness = new Avalonia.Thickness(0, 0, 1, 0);
			// Frozen leading columns are skipped and keep their default cells.
			foreach (var col in dataGrid.Columns.Skip(dataGrid.FrozenColumnCount))
			{
				var binding = col.Binding!.GetBindingPath().Split('.').ToArray();

				col.CellCommandBinding = new Avalonia.Data.Binding("VideoCommand", Avalonia.Data.BindingMode.Default);
				// Takes the third dot-separated segment of the cell's binding path, so "X.Y.Z"
				// parses to NonBipResultZ; a shorter path or an unmatched name throws.
				col.CellCommandParameterBinding = Enum.Parse(typeof(BasicStatsReportColumn), $"NonBipResult{binding[2]}");
				col.CellBorderThickness = tableCellBorderThickness;
			}
		}
	}
}
