/*
 * Loads the bunt fielding grid, then wires every column past the frozen ones so its cells run the
 * view model's VideoCommand with a report-column enum value taken from the column's binding path.
 */
using Avalonia.Controls;
using System;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Avalonia;
using System.Linq;

namespace Pelberia.Baseball.App.DataPanel.Fielding;

public sealed partial class FieldingBuntView : ReportViewControl<FieldingReportViewModel>
{
    private Pelberia.Controls.DataGrid dataGridFieldingBunt;

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        dataGridFieldingBunt = this.FindControl<Pelberia.Controls.DataGrid>("dataGridFieldingBunt");
    }

    public FieldingBuntView()
    {
        // Must come first, because it assigns the grid the loop reads.
        InitializeComponent();
        
        var thickness = new Thickness(0, 0, 1, 0);
        foreach (var column in dataGridFieldingBunt.Columns.Skip(dataGridFieldingBunt.FrozenColumnCount)) {
            var paths = column.Binding.GetBindingPath().Split('.').ToArray();
            column.CellCommandBinding = new global::Avalonia.Data.Binding("VideoCommand");
            // The path needs at least three dot-separated parts; parts two and three are joined,
            // so a path "x.Y.Z" parses "YZ", and Enum.Parse throws if no member has that name.
            column.CellCommandParameterBinding = Enum.Parse(typeof(Model.DataPanel.FieldingReportColumn), paths[1] + paths[2]);
            // Gives each of these cells a one-unit right border only.
            column.CellBorderThickness = thickness;
        }
    }
}
