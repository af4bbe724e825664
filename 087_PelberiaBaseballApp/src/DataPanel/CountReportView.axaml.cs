/*
 * Sets up a count report grid so that each non-frozen cell runs the view model's VideoCommand,
 * with a CountReportColumn parameter parsed from the column's binding path.
 */
using Avalonia.Markup.Xaml;
using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Controls;

namespace Pelberia.Baseball.App.DataPanel;

public sealed partial class CountReportView : ReportViewControl<Core.ViewModels.DataPanel.CountReportViewModel>
{
    private Pelberia.Controls.DataGrid dataGrid;

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        dataGrid = this.FindControl<Pelberia.Controls.DataGrid>("dataGrid");
    }

    public CountReportView()
    {
        // Must come first, because it assigns dataGrid, which the loop reads.
        InitializeComponent();

        var borderThickness = new Avalonia.Thickness(0, 0, 1, 0);

        // The leading frozen columns get no command and no border.
        foreach (var column in dataGrid.Columns.Skip(dataGrid.FrozenColumnCount))
        {
            var segments = column.Binding.GetBindingPath().Split('.').ToArray();

            column.CellCommandBinding = new Avalonia.Data.Binding("VideoCommand");
            // The last segment of the path is parsed, so "X.Y.Z" yields Z; any other segment count
            // throws.
            column.CellCommandParameterBinding = segments.Count() switch
            {
                2 => Enum.Parse(typeof(CountReportColumn), segments[1]),
                3 => Enum.Parse(typeof(CountReportColumn), segments[2]),
                _ => throw new NullReferenceException()
            };
            // Every column shares one Thickness with only a right edge.
            column.CellBorderThickness = borderThickness;
        }
    }
}
