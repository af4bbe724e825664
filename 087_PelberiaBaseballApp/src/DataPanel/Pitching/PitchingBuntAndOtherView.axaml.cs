/*
 * Loads the bunt-and-other pitching grid and wires every non-frozen column so that clicking a cell
 * runs the view model's VideoCommand, with that column's PitchReportColumn value as the parameter.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using System;
using System.Linq;


namespace Pelberia.Baseball.App.DataPanel.Pitching
{
    public sealed partial class PitchingBuntAndOtherView : ReportViewControl<PitchReportViewModel>
    {
        private Pelberia.Controls.DataGrid dataGridPitchingBuntAndOther;

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            dataGridPitchingBuntAndOther = this.FindControl<Pelberia.Controls.DataGrid>("dataGridPitchingBuntAndOther");
        }

        #region Construction

        public PitchingBuntAndOtherView()
        {
            InitializeComponent();

            var leftBorderThickness = new Avalonia.Thickness(0.0, 0.0, 1.0, 0.0);

            // Frozen leading columns keep their defaults.
            foreach (var column in this.dataGridPitchingBuntAndOther.Columns.Skip(this.dataGridPitchingBuntAndOther.FrozenColumnCount))
            {
                var values = column.Binding.GetBindingPath().Split('.').ToArray();

                column.CellCommandBinding = new Avalonia.Data.Binding("VideoCommand");
                // A path like "a.B.C" gives "BC". The path needs at least three segments, and the
                // joined name must be a PitchReportColumn member, or Enum.Parse throws.
                column.CellCommandParameterBinding = Enum.Parse<PitchReportColumn>(values[1] + values[2]);
                // Thickness is left, top, right, bottom, so each cell gets a one-unit right edge.
                column.CellBorderThickness = leftBorderThickness;
            }
        }

        #endregion
    }
}
