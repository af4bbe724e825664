/*
 * Loads the grid from XAML, then sets up each non-frozen column so a cell click runs the bound
 * VideoCommand with that column's BasicStatsReportColumn value, and gives those cells a right-only
 * border.
 */
using Avalonia.Markup.Xaml;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Styling;
using Pelberia.Controls;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Resources.Core;
using System;
using System.Linq;
using Binding = Avalonia.Data.Binding;
using Control = Avalonia.Controls.Control;

namespace Pelberia.Baseball.App.DataPanel.BasicStats;

public sealed partial class BSChildPitchType : ReportViewControl<BasicStatsReportViewModel>
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);
    private Pelberia.Controls.DataGrid dataGrid => this.FindControl<Pelberia.Controls.DataGrid>("dataGrid")!;

    public BSChildPitchType()
    {
        InitializeComponent();
                
        // Left, top, right, bottom order, so only the right edge gets one unit.
        var border = new Avalonia.Thickness(0, 0, 1, 0);
                
        // Frozen leading columns are skipped, so they get no command and no border.
        foreach (var column in dataGrid.Columns.Skip(dataGrid.FrozenColumnCount))
        {
            var split = column.Binding.GetBindingPath().Split('.').ToArray();
                    
            column.CellCommandBinding = new Binding("VideoCommand");
            // The third dot-separated segment of the binding path must name an enum member; a
            // shorter path or an unknown name throws.
            column.CellCommandParameterBinding = Enum.Parse(typeof(BasicStatsReportColumn), split[2] ?? "");
            column.CellBorderThickness = border;
        }
    }
}
