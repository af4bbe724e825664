/*
 * Loads the bunting grid from XAML, then gives each non-frozen column a cell command bound to
 * VideoCommand, a parameter naming its report column, and a right-only border.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System;
using System.Linq;
using Avalonia;
using Avalonia.Data;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Resources.Core;

namespace Pelberia.Baseball.App.DataPanel.Bunting;

public sealed partial class BuntingHitBuntView : ReportViewControl<BuntAttemptsReportViewModel>
{
    private Pelberia.Controls.DataGrid dataGridBuntingHitBunt;

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        dataGridBuntingHitBunt = this.FindControl<Pelberia.Controls.DataGrid>("dataGridBuntingHitBunt");
    }

    public BuntingHitBuntView()
    {
        InitializeComponent();
        var thickness = new Thickness(0, 0, 1, 0);
        
        // Frozen leading columns are skipped, so they get no command or border.
        foreach (var item in dataGridBuntingHitBunt.Columns.Skip(dataGridBuntingHitBunt.FrozenColumnCount))
        {
            // The second and third path segments are joined to name the enum value; a path "A.B.C"
            // yields "BC", and a path with fewer than three segments throws.
            var splitText = item.Binding!.GetBindingPath().Split('.').ToArray();
            item.CellCommandBinding = new Binding("VideoCommand");
            item.CellCommandParameterBinding = Enum.Parse(typeof(BuntAttemptsReportColumn), splitText[1] + splitText[2]);
            item.CellBorderThickness = thickness;
        }
    }
}
