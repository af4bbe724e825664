/*
 * Turns the pitching report grid into a clickable one: each cell after the frozen columns invokes
 * the row's VideoCommand, with the report column it represents as the command parameter, and gets
 * a right border.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System;
using System.Linq;
using Avalonia;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Controls;

namespace Pelberia.Baseball.App.DataPanel.Pitching
{
    public sealed partial class PitchingLineDriveAndFlyBallView : ReportViewControl<PitchReportViewModel>
    {
        private Pelberia.Controls.DataGrid dataGridPitchingLineDriveAndFlyBall;

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            dataGridPitchingLineDriveAndFlyBall = this.FindControl<Pelberia.Controls.DataGrid>("dataGridPitchingLineDriveAndFlyBall");
        }

        public PitchingLineDriveAndFlyBallView()
        {
            InitializeComponent();

            var thicknessWithRightBorder = new global::Avalonia.Thickness(0, 0, 1, 0);
            
            // Frozen columns are skipped, so they get no command or border.
            foreach (Pelberia.Controls.DataGridColumn dataGridColumn in this.dataGridPitchingLineDriveAndFlyBall.Columns.Skip(this.dataGridPitchingLineDriveAndFlyBall.FrozenColumnCount))
            {
                var split = dataGridColumn.Binding.GetBindingPath().Split('.').ToArray();
                dataGridColumn.CellCommandBinding = new global::Avalonia.Data.Binding("VideoCommand", global::Avalonia.Data.BindingMode.Default);
                // The second and third binding-path segments are joined, so a path like A.B.C
                // parses as the member BC. Enum.Parse throws on shorter paths or unmatched names.
                dataGridColumn.CellCommandParameterBinding = Enum.Parse(typeof(PitchReportColumn), split[1] + split[2]);
                dataGridColumn.CellBorderThickness = thicknessWithRightBorder;
            }
        }
    }
}
