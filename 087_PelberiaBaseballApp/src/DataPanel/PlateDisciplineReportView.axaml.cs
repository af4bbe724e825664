/*
 * Loads the report layout, then sets every non-frozen grid column so its cells run the bound
 * VideoCommand with that column's report-column enum value as the parameter, plus a right border.
 */
using Avalonia.Markup.Xaml;
using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Threading;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;

namespace Pelberia.Baseball.App.DataPanel;

public sealed partial class PlateDisciplineReportView : ReportViewControl<PlateDisciplineReportViewModel>
{
	private Pelberia.Controls.DataGrid dataGrid;

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
		dataGrid = this.FindControl<Pelberia.Controls.DataGrid>("dataGrid");
	}

	public PlateDisciplineReportView()
	{
		InitializeComponent();

		var border = new Avalonia.Thickness(0, 0, 1, 0);
		// Leading frozen columns are skipped and keep no command or border.
		foreach (var column in this.dataGrid.Columns.Skip(this.dataGrid.FrozenColumnCount))
		{
			string[] split = column.Binding.GetBindingPath().Split('.').ToArray();
			column.CellCommandBinding = new Binding("VideoCommand", BindingMode.Default);
			// The path's second segment must name an enum member: "Row.Swings" gives Swings; a
			// dotless path or unknown name throws here.
			column.CellCommandParameterBinding = Enum.Parse(typeof(PlateDisciplineReportColumn), split[1]);
			column.CellBorderThickness = border;
		}
	}
}
