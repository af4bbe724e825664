/*
 * Loads the grid from XAML, then makes each non-frozen column run the view model's VideoCommand
 * with a report column derived from that column's binding path.
 */
using Avalonia.Markup.Xaml;
#region Using Directives

using System;
using Avalonia;
using Avalonia.Controls;
using System.Linq;
using Avalonia.Data;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Controls;

#endregion

namespace Pelberia.Baseball.App.DataPanel.Bunting;

public sealed partial class BuntingSacrificeView : ReportViewControl<BuntAttemptsReportViewModel>
{
	private Pelberia.Controls.DataGrid dataBuntingSacrifice;

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
		dataBuntingSacrifice = this.FindControl<Pelberia.Controls.DataGrid>("dataBuntingSacrifice");
	}

	public BuntingSacrificeView()
	{
		InitializeComponent();
		var dataDom =  new Thickness(0, 0, 1, 0);
		foreach (var col in dataBuntingSacrifice.Columns.Skip(dataBuntingSacrifice.FrozenColumnCount))
		{
			var pathParts = col.Binding.GetBindingPath().Split('.').ToArray();

			col.CellCommandBinding = new Binding("VideoCommand");
			// Joins the second and third path segments into a BuntAttemptsReportColumn name, so
			// "Row.Bunts.Sacrifice" gives "BuntsSacrifice"; it throws unless the path has at least
			// three segments and names a member.
			col.CellCommandParameterBinding = Enum.Parse(typeof(BuntAttemptsReportColumn), pathParts[1] + pathParts[2]);
			col.CellBorderThickness = dataDom;
		}
	}
}
