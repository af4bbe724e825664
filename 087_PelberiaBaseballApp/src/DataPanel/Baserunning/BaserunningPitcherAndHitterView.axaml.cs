/*
 * Loads the view's markup, then sets up every grid column after the frozen ones so a cell click
 * runs the view model's VideoCommand with a report-column value taken from that column's binding
 * path.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;

using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Resources.Core;

using System;
using System.Linq;
using System.Reactive;

using ReactiveUI;

namespace Pelberia.Baseball.App.DataPanel.Baserunning
{
  public partial class BaserunningPitcherAndHitterView : ReportViewControl<BaserunningReportViewModel>
  {
      private void InitializeComponent() => AvaloniaXamlLoader.Load(this);
      private Pelberia.Controls.DataGrid dataGridPitcherAndHitter => this.FindControl<Pelberia.Controls.DataGrid>("dataGridPitcherAndHitter")!;

    public BaserunningPitcherAndHitterView()
    {
      // This must run first, because the grid lookup below only finds controls once the markup is
      // loaded.
      InitializeComponent();

      var borderTheme = new Avalonia.Thickness(0, 0, 1, 0);

      foreach (var col in dataGridPitcherAndHitter.Columns.Skip(dataGridPitcherAndHitter.FrozenColumnCount))
      {
        var splitted = col.Binding.GetBindingPath().Split('.').ToArray();

        col.CellCommandBinding = new Binding("VideoCommand");
        // For a path like "Row.Stolen.Bases" the second and third segments join to "StolenBases".
        // A path with fewer than three segments, or a joined name that is not a
        // BaserunningReportColumn member, throws here.
        col.CellCommandParameterBinding = Enum.Parse(typeof(BaserunningReportColumn), $"{splitted[1]}{splitted[2]}");
        col.CellBorderThickness = borderTheme;
      }
    }
  }
}
