/*
 * Loads the grid from XAML, then points each unfrozen column's cell command at VideoCommand with a
 * FieldingReportColumn parameter and gives its cells a right border.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia;
using Avalonia.Data;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using System.Linq;

namespace Pelberia.Baseball.App.DataPanel.Fielding;

public sealed partial class FieldingOtherView : ReportViewControl<FieldingReportViewModel>
{
	private Pelberia.Controls.DataGrid dataGridFieldingOther;

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
		dataGridFieldingOther = this.FindControl<Pelberia.Controls.DataGrid>("dataGridFieldingOther");
	}

	public FieldingOtherView()
	{
		InitializeComponent();

		var columnThickness = new Thickness(0, 0, 1, 0);

		foreach (var dataGridColumn in dataGridFieldingOther.Columns.Skip(dataGridFieldingOther.FrozenColumnCount))
		{
			var bindingPath = dataGridColumn.Binding.GetBindingPath().Split('.').ToArray();
			dataGridColumn.CellCommandBinding = new Binding("VideoCommand");
			// A path like "A.B.C" parses the member "BC"; a path with fewer than three segments or
			// no matching member throws here, in the constructor.
			dataGridColumn.CellCommandParameterBinding = System.Enum.Parse(typeof(FieldingReportColumn), bindingPath[1] + bindingPath[2]);
			dataGridColumn.CellBorderThickness = columnThickness;
		}
	}
}
