/*
 * Loads the fielding grid from XAML, then makes every non-frozen column's cells invoke
 * VideoCommand with a FieldingReportColumn derived from that column's binding path.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System;
using System.Linq;
using Avalonia;
using Avalonia.Data;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Controls;

namespace Pelberia.Baseball.App.DataPanel.Fielding;

public sealed partial class FieldingOverallView : ReportViewControl<FieldingReportViewModel>
{
    private Pelberia.Controls.DataGrid dataGridFieldingOverall;

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        dataGridFieldingOverall = this.FindControl<Pelberia.Controls.DataGrid>("dataGridFieldingOverall");
    }


    public FieldingOverallView()
    {
        // InitializeComponent must run first, because it assigns the grid field that the loop
        // below reads.
        InitializeComponent();
        var videoClickThickness = new global::Avalonia.Thickness(0,0,1,0);
        foreach(Pelberia.Controls.DataGridColumn column in dataGridFieldingOverall.Columns.Skip(dataGridFieldingOverall.FrozenColumnCount))
        {
            string[] parts = column.Binding.GetBindingPath().Split('.').ToArray();
            column.CellCommandBinding = new Binding("VideoCommand");
            // The second and third binding path segments are joined to name the enum member, so a
            // path like X.Y.Z parses as YZ. A path with fewer than three segments, or with no
            // matching member, throws.
            column.CellCommandParameterBinding= Enum.Parse(typeof(FieldingReportColumn), parts[1] + parts[2]);
            column.CellBorderThickness = videoClickThickness;
        }        
    }
}
