using Avalonia.Controls;
using System;
using Avalonia;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Resources.Core;
using System.Linq;

namespace Pelberia.Baseball.App.DataPanel
{
	public sealed partial class AveragesReportView : ReportViewControl<AveragesReportViewModel>
	{
		private Pelberia.Controls.DataGrid dataGrid;

		private void InitializeComponent()
		{
			AvaloniaXamlLoader.Load(this);
			dataGrid = this.FindControl<Pelberia.Controls.DataGrid>("dataGrid");
		}

		public AveragesReportView()
		{
			InitializeComponent();

			var margin = new Avalonia.Thickness(0, 0, 1, 0);
			// Setting commands and parameters
			foreach (var column in dataGrid.Columns.Skip(dataGrid.FrozenColumnCount))
			{
				var path = column.Binding.GetBindingPath().Split('.').ToArray();

				column.CellCommandBinding = new Binding("VideoCommand");
				// Path needs three or more dot-separated parts; parts two and three join into the
				// enum name ("a.B.C" gives "BC"). Unmatched names throw.
				column.CellCommandParameterBinding = Enum.Parse(typeof(BaserunningReportColumn), path[1] + path[2]);
				column.CellBorderThickness = margin;
			}
		}
	}
}
