/*
 * Loads the throwing grid from XAML, then gives each scrolling column a video command whose
 * parameter is the ThrowingReportColumn named by its binding path, plus a right-edge border.
 */
using Avalonia.Controls;
using System;
using System.Linq;


using Avalonia;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Controls;

namespace Pelberia.Baseball.App.DataPanel.Throwing;

public sealed partial class ThrowingBipSafeView : ReportViewControl<ThrowingReportViewModel>
{
    private Pelberia.Controls.DataGrid dataGridThrowingBipSafe;

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        dataGridThrowingBipSafe = this.FindControl<Pelberia.Controls.DataGrid>("dataGridThrowingBipSafe");
    }

    public ThrowingBipSafeView()
    {
        // Must run first, because it assigns the grid field the loop below reads.
        InitializeComponent();

        var thin = new Thickness(0, 0, 1, 0);
        // Frozen leading columns are skipped and get no command or border.
        foreach (var column in dataGridThrowingBipSafe.Columns.Skip(dataGridThrowingBipSafe.FrozenColumnCount))
        {
            var pathParts = column.Binding.GetBindingPath().Split('.').ToArray();
            column.CellCommandBinding = new Binding("VideoCommand");
            // A path "X.Y.Z" parses "YZ"; fewer than three segments or a non-matching name throws.
            column.CellCommandParameterBinding = Enum.Parse(typeof(ThrowingReportColumn), pathParts[1] + pathParts[2]);
            column.CellBorderThickness = thin;
        }
    }
}
