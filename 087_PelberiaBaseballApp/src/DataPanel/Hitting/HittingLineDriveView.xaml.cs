/*
 * Loads the line-drive hitting grid from XAML, then makes every non-frozen column's cells run the
 * row's VideoCommand with a column-specific enum parameter and draw a right border.
 */
using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Controls;

namespace Pelberia.Baseball.App.DataPanel.Hitting;

public sealed partial class HittingLineDriveView : ReportViewControl<HittingApproachReportLineViewModel>
{
    private Pelberia.Controls.DataGrid dataGridHittingLineDrive;

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        dataGridHittingLineDrive = this.FindControl<Pelberia.Controls.DataGrid>("dataGridHittingLineDrive");
    }

  public HittingLineDriveView()
  {
    // This must run first, because the grid field stays null until the XAML is loaded and the
    // control is found.
    InitializeComponent();

    // Skip drops the first FrozenColumnCount columns, so frozen columns are left unwired.
    var columns = dataGridHittingLineDrive.Columns.Skip(dataGridHittingLineDrive.FrozenColumnCount).ToArray();

    var thickness = new Thickness(0, 0, 1, 0);

    foreach (var column in columns)
    {
      var segments = column.Binding!.GetBindingPath().Split('.').ToArray();

      column.CellCommandBinding = new Binding("VideoCommand");
      // Joins the second and third path segments, so a path "a.B.C" parses as the enum value "BC";
      // a path with fewer than three segments, or a name that matches no enum value, throws.
      column.CellCommandParameterBinding = Enum.Parse(typeof(HittingApproachReportColumn), segments[1] + segments[2]);
      column.CellBorderThickness = thickness;
    }
  }
}
