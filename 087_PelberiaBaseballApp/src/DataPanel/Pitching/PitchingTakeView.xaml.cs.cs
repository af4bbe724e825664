/*
 * Makes each cell in the pitching-take grid's scrollable columns run VideoCommand with that
 * column's PitchReportColumn value, and gives those cells a right border. The XAML must load first
 * because that is where the grid field gets set.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Controls;
using System;
using System.Linq;
using Avalonia;

namespace Pelberia.Baseball.App.DataPanel.Pitching
{
    public sealed partial class PitchingTakeView : ReportViewControl<PitchReportViewModel>
    {
        private Pelberia.Controls.DataGrid dataGridPitchingTake;

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            dataGridPitchingTake = this.FindControl<Pelberia.Controls.DataGrid>("dataGridPitchingTake");
        }

        public PitchingTakeView()
        {
            InitializeComponent();

            // Frozen leading columns are skipped, so they get no command.
            foreach (var column in dataGridPitchingTake.Columns.Skip(dataGridPitchingTake.FrozenColumnCount))
            {
                var path = column.Binding.GetBindingPath().Split('.').ToArray();
                column.CellCommandBinding = new global::Avalonia.Data.Binding("VideoCommand");
                // The second and third path segments are joined, so "A.B.C" parses "BC". A path
                // with fewer than three segments, or no matching enum member, throws.
                column.CellCommandParameterBinding = Enum.Parse(typeof(PitchReportColumn), path[1] + path[2]);
                column.CellBorderThickness = new global::Avalonia.Thickness(0, 0, 1, 0);
            }
        }
    }
}
