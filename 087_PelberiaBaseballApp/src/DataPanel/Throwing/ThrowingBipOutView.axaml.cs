/*
 * Loads the grid from markup, then gives each scrolling column a cell command: clicking a cell
 * runs the row's VideoCommand with a ThrowingReportColumn value taken from that column's binding
 * path, and draws only a right border.
 */
using Avalonia.Markup.Xaml;
using Avalonia;
using Avalonia.Controls;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using System;
using System.Linq;

namespace Pelberia.Baseball.App.DataPanel.Throwing;

public sealed partial class ThrowingBipOutView : ReportViewControl<ThrowingReportViewModel>
{
    private Pelberia.Controls.DataGrid dataGridThrowingBipOut;

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        dataGridThrowingBipOut = this.FindControl<Pelberia.Controls.DataGrid>("dataGridThrowingBipOut");
    }

    public ThrowingBipOutView()
    {
        InitializeComponent();

        Thickness compactThickness = new Thickness(0, 0, 1, 0);
        // Frozen leading columns are skipped, so they keep their default cells with no command.
        foreach (Pelberia.Controls.DataGridColumn column in dataGridThrowingBipOut.Columns.Skip(dataGridThrowingBipOut.FrozenColumnCount))
        {
            string[] columnNames = column.Binding.GetBindingPath().Split('.').ToArray();
            column.CellCommandBinding = new global::Avalonia.Data.Binding("VideoCommand");
            // The binding path needs at least three dot-separated parts, whose second and third
            // are joined into the enum name; a shorter path or an unknown name throws here.
            column.CellCommandParameterBinding = Enum.Parse(typeof(ThrowingReportColumn), columnNames[1] + columnNames[2]);
            column.CellBorderThickness = compactThickness;
        }
    }
}
