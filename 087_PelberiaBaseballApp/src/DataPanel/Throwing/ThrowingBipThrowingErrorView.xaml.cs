/*
 * Loads the view's markup, then wires each scrollable column of the throwing-error grid so that
 * clicking a cell runs the view model's VideoCommand. The command parameter is parsed from that
 * column's own binding path, and the column gets a right-side border.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Media;
using Avalonia.VisualTree;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Controls;
using System;
using System.Linq;

namespace Pelberia.Baseball.App.DataPanel.Throwing;

public sealed partial class ThrowingBipThrowingErrorView : ReportViewControl<ThrowingReportViewModel>
{
    private Pelberia.Controls.DataGrid dataGridThrowingBipThrowingError;

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        dataGridThrowingBipThrowingError = this.FindControl<Pelberia.Controls.DataGrid>("dataGridThrowingBipThrowingError");
    }

    public ThrowingBipThrowingErrorView()
    {
        // Must run first, because it assigns the grid field the loop reads.
        InitializeComponent();

        // apply last border on non frozen columns
        var nonFrozenPart = new Thickness(0, 0, 1, 0);
        
        // Only columns after the FrozenColumnCount leading frozen ones are wired.
        foreach (var column in dataGridThrowingBipThrowingError.Columns.Skip(dataGridThrowingBipThrowingError.FrozenColumnCount))
        {
            // Each column's binding must be a Binding, or the cast throws.
            var path = ((Binding)column.Binding!).GetBindingPath().Split('.');
            var pathAll = path.ToArray();
            column.CellCommandBinding = new Binding
            {
                Path = "VideoCommand",
            };
            // Joins the second and third path segments, so a path "X.Y.Z" becomes "YZ". The path
            // needs at least three segments, and the result must name a ThrowingReportColumn
            // member, or this throws.
            column.CellCommandParameterBinding = Enum.Parse<ThrowingReportColumn>(pathAll[1] + pathAll[2]);
            column.CellBorderThickness = nonFrozenPart;
        }
    }
}
