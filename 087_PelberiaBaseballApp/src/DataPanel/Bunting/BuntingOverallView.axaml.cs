/*
 * Shows the overall bunting report grid and, after loading it from markup, wires every column past
 * the frozen ones so its cells send a video command and get a right-hand border.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System;
using Avalonia;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Controls;
using Pelberia.Baseball.Model.DataPanel;
using System.Linq;

namespace Pelberia.Baseball.App.DataPanel.Bunting;
public sealed partial class BuntingOverallView : ReportViewControl<BuntAttemptsReportViewModel>
{
    private Pelberia.Controls.DataGrid dataGridBuntingOverall;

    /// <summary>
    /// The grid field is set here, so the constructor can only touch the columns after this has
    /// run.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        dataGridBuntingOverall = this.FindControl<Pelberia.Controls.DataGrid>("dataGridBuntingOverall");
    }

    public BuntingOverallView()
    {
        InitializeComponent();

        var borders = new Thickness(0, 0, 1, 0);
        // Skipping FrozenColumnCount leaves only the scrolling columns, despite the variable's
        // name.
        var frozenColumns = dataGridBuntingOverall.Columns.Skip(dataGridBuntingOverall.FrozenColumnCount);
        foreach (var frozenColumn in frozenColumns) 
        {
            var path = frozenColumn.Binding?.GetBindingPath().Split('.').ToArray();
            frozenColumn.CellCommandBinding = new Avalonia.Data.Binding("VideoCommand");
            // The parameter is the enum value named by the second and third binding-path segments
            // joined, so a path like A.B.C gives BC; Enum.Parse throws if no member matches.
            frozenColumn.CellCommandParameterBinding = Enum.Parse(typeof(BuntAttemptsReportColumn), path![1] + path[2]);
            frozenColumn.CellBorderThickness = borders;
        }
    }
}
