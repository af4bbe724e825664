/*
 * Wires the grouped counts grid so clicking a data cell runs the row's VideoCommand with a
 * PickoffAttemptReportColumn parsed from that column's binding path.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System;
using System.Linq;
using Avalonia;
using Avalonia.Data;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Controls;

namespace Pelberia.Baseball.App.DataPanel.PickOffAttempting;

public sealed partial class PickOffAttemptingGroupedCountsView : ReportViewControl<PickoffAttemptReportViewModel>
{
    private Pelberia.Controls.DataGrid dataGridPickOffAttemptingGroupedCounts;

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        dataGridPickOffAttemptingGroupedCounts = this.FindControl<Pelberia.Controls.DataGrid>("dataGridPickOffAttemptingGroupedCounts");
    }

    public PickOffAttemptingGroupedCountsView()
    {
        // Must run first, because the grid field stays unset until FindControl assigns it.
        InitializeComponent();

        var cellBorderThickness = new Thickness(0, 0, 1, 0);
        // Frozen leading columns are skipped, so they get neither the command nor the border.
        foreach (Pelberia.Controls.DataGridColumn column in dataGridPickOffAttemptingGroupedCounts.Columns.Skip(dataGridPickOffAttemptingGroupedCounts.FrozenColumnCount))
        {
            string[] pathParts = column.Binding.GetBindingPath().Split('.').ToArray();
            column.CellCommandBinding = new Binding("VideoCommand", BindingMode.Default);
            // The last path segment names the enum member: "A.B" parses B and "A.B.C" parses C.
            // Any other segment count throws.
            switch (pathParts.Count())
            {
                case 2:
                    column.CellCommandParameterBinding = Enum.Parse(typeof(PickoffAttemptReportColumn), pathParts[1]);
                    break;
                case 3:
                    column.CellCommandParameterBinding = Enum.Parse(typeof(PickoffAttemptReportColumn), pathParts[2]);
                    break;
                default:
                    throw new NullReferenceException();
            }
            column.CellBorderThickness = cellBorderThickness;
        }
    }
}
