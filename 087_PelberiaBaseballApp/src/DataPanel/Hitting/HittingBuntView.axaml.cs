/*
 * Loads the bunt hitting grid from XAML and makes each column after the frozen ones clickable: its
 * cells bind to the row's VideoCommand, pass a report column parsed from the column's binding
 * path, and get a right-side border.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using System;
using System.Linq;
using Avalonia;
using Pelberia.Controls;
using Avalonia.Controls.Templates;
using Pelberia.Baseball.Resources.Core;

namespace Pelberia.Baseball.App.DataPanel.Hitting;

public sealed partial class HittingBuntView : ReportViewControl<HittingApproachReportLineViewModel>
{
	private Pelberia.Controls.DataGrid dataGridHittingBunt;

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
		dataGridHittingBunt = this.FindControl<Pelberia.Controls.DataGrid>("dataGridHittingBunt");
	}

    public HittingBuntView()
	{
        InitializeComponent();

        var moreThanOneLineThickness = new Thickness(0, 0, 1, 0);

        foreach (var column in dataGridHittingBunt.Columns.Skip(dataGridHittingBunt.FrozenColumnCount))
        {
            var bindingPath = column.Binding!.GetBindingPath().Split('.');
            // Path segments two and three form the enum name, so "X.Bunt.Hits" gives "BuntHits"; a
            // path with fewer than three segments throws.
            var propertyName = bindingPath[1] + bindingPath[2];

            column.CellCommandBinding = new Avalonia.Data.Binding("VideoCommand");
            // Enum.Parse throws if no HittingApproachReportColumn member matches the name.
            column.CellCommandParameterBinding = Enum.Parse(typeof(HittingApproachReportColumn), propertyName);
            column.CellBorderThickness = moreThanOneLineThickness;
        }
    }
}
