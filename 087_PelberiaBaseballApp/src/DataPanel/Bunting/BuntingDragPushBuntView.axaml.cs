/*
 * Shows a bunt attempts report grid: after loading the markup, each non-frozen column gets its
 * cells wired to the view model's VideoCommand, with a report column value built from the column's
 * binding path.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
namespace Pelberia.Baseball.App.DataPanel.Bunting;

using System;
using System.Linq;

using Avalonia;
using Avalonia.Data;

using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Controls;

public sealed partial class BuntingDragPushBuntView : ReportViewControl<BuntAttemptsReportViewModel>
{
    private Pelberia.Controls.DataGrid dataGridBuntingDragPushBunt;

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        dataGridBuntingDragPushBunt = this.FindControl<Pelberia.Controls.DataGrid>("dataGridBuntingDragPushBunt");
    }

  public BuntingDragPushBuntView()
  {
    InitializeComponent();

    Thickness thickness = new( 0, 0, 1, 0 );

    // Frozen leading columns are skipped, so they get no command.
    foreach ( DataGridColumn column in dataGridBuntingDragPushBunt.Columns.Skip( dataGridBuntingDragPushBunt.FrozenColumnCount ) )
    {
      string[] path = column.Binding!.GetBindingPath().Split( '.' ).ToArray();

      column.CellCommandBinding = new Binding( "VideoCommand" );
      // A path "A.B.C" parses "BC"; fewer than three segments or no matching name throws.
      column.CellCommandParameterBinding = Enum.Parse( typeof( BuntAttemptsReportColumn ), path[ 1 ] + path[ 2 ] );
      column.CellBorderThickness = thickness;
    }
  }
}
