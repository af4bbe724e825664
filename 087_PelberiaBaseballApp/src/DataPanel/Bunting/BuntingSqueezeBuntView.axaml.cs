/*
 * Loads the XAML grid, then, for each column after the frozen ones, binds cell commands to
 * VideoCommand, passes a BuntAttemptsReportColumn parsed from the column's binding path as the
 * parameter, and adds a right border.
 */
using Avalonia.Markup.Xaml;
namespace Pelberia.Baseball.App.DataPanel.Bunting;

using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;

public sealed partial class BuntingSqueezeBuntView :
	ReportViewControl<BuntAttemptsReportViewModel>
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);
    private Pelberia.Controls.DataGrid dataBuntingSqueezeBunt => this.FindControl<Pelberia.Controls.DataGrid>("dataBuntingSqueezeBunt")!;

	public BuntingSqueezeBuntView()
	{
		this.InitializeComponent();

		var border = new Avalonia.Thickness(
			left: 0,
			top: 0,
			right: 1,
			bottom: 0);
		// Exclude frozen columns.
		foreach (
			var column in this
				.dataBuntingSqueezeBunt
				.Columns
				.Skip(this.dataBuntingSqueezeBunt.FrozenColumnCount))
		{
			var path = column
				.Binding
				.GetBindingPath()
				.Split('.')
				.ToArray();
			column.CellCommandBinding = new Avalonia.Data.Binding(
				path: "VideoCommand",
				mode: Avalonia.Data.BindingMode.Default);
			// The second and third path segments are joined, so a path A.B.C parses as "BC"; fewer
			// than three segments or an unknown name throws during construction.
			column.CellCommandParameterBinding = Enum.Parse(
				enumType: typeof(BuntAttemptsReportColumn),
				value: path[1] + path[2]);
			column.CellBorderThickness = border;
		}
	}
}
