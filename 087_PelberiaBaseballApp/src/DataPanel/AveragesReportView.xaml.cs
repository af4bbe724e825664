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
			// The value columns' cells are buttons that bind VideoCommand with their
			// AveragesReportColumn in the markup; here they get their cell border.
			foreach (var column in dataGrid.Columns.Skip(dataGrid.FrozenColumnCount))
			{
				column.CellBorderThickness = margin;
			}
		}
	}
}
