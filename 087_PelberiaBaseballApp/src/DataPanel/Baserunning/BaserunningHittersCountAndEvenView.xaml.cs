/*
 * Loads the XAML grid, then gives each scrollable column a right border and a cell command bound
 * to VideoCommand, passing that column's BaserunningReportColumn value as the parameter.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Controls;
using DataGridColumn = Pelberia.Controls.DataGridColumn;

namespace Pelberia.Baseball.App.DataPanel.Baserunning;

public partial class BaserunningHittersCountAndEvenView : ReportViewControl<BaserunningReportViewModel>
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);
    private Pelberia.Controls.DataGrid dataGridHittersCountAndEven => this.FindControl<Pelberia.Controls.DataGrid>("dataGridHittersCountAndEven")!;

    public BaserunningHittersCountAndEvenView()
    {
        InitializeComponent();
        var thickness = new Thickness(0, 0, 1, 0);
        // Frozen leading columns are skipped, so they get no command or border.
        foreach (DataGridColumn i in dataGridHittersCountAndEven.Columns.Skip(dataGridHittersCountAndEven.FrozenColumnCount))
        {
            var path = i.Binding.GetBindingPath().Split('.').ToArray();
            i.CellCommandBinding = new Binding("VideoCommand");
            // Joins path segments two and three, so "X.Ab.Cd" parses as AbCd; a path with fewer
            // than three segments, or a name with no matching enum member, throws.
            i.CellCommandParameterBinding = Enum.Parse(typeof(BaserunningReportColumn), path[1] + path[2]);
            i.CellBorderThickness = thickness;
        }
    }
}
