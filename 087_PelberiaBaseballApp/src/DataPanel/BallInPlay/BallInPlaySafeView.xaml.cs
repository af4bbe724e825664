/*
 * Loads the ball-in-play grid from XAML, then makes every scrolling column's cells call the row's
 * VideoCommand, passing the report column parsed from that column's binding path.
 */
using Avalonia.Markup.Xaml;
using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Controls;

namespace Pelberia.Baseball.App.DataPanel.BallInPlay
{
	public sealed partial class BallInPlaySafeView : ReportViewControl<BallInPlayReportViewModel>
    {
	    private void InitializeComponent(bool loadXaml = true) => AvaloniaXamlLoader.Load(this);
	    private Pelberia.Controls.DataGrid dataGridBallInPlaySafe => this.FindControl<Pelberia.Controls.DataGrid>("dataGridBallInPlaySafe")!;

        public BallInPlaySafeView() : base()
        {
            // The XAML must be loaded first, or the grid lookup below finds nothing.
            InitializeComponent(true);
            Avalonia.Thickness BaseBorderThickness = new(0, 0, 1, 0);
            // Frozen leading columns keep their defaults and get no command.
            foreach (Pelberia.Controls.DataGridColumn col in dataGridBallInPlaySafe.Columns.Skip(dataGridBallInPlaySafe.FrozenColumnCount))
            {
                var PropertyName = col.Binding.GetBindingPath().Split('.').ToArray();
                col.CellCommandBinding = new Avalonia.Data.Binding("VideoCommand", BindingMode.Default);
                // A path such as A.B passes B, which must name a BallInPlayReportColumn member or
                // Enum.Parse throws; a path without a dot throws on the index.
                col.CellCommandParameterBinding = Enum.Parse(typeof(BallInPlayReportColumn), PropertyName[1] ?? "");
                col.CellBorderThickness = BaseBorderThickness;
            }
        }
    }
}
