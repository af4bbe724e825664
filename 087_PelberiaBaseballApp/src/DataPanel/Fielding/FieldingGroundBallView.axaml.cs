/*
 * Makes each scrollable column of the ground-ball fielding grid clickable, sending it through a
 * shared video command with that column's enum value. Frozen columns stay unchanged.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System;
using System.Linq;
using Avalonia;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Controls;

namespace Pelberia.Baseball.App.DataPanel.Fielding
{
    public sealed partial class FieldingGroundBallView : ReportViewControl<FieldingReportViewModel>
    {
        private Pelberia.Controls.DataGrid dataGridFieldingGroundBall;

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            dataGridFieldingGroundBall = this.FindControl<Pelberia.Controls.DataGrid>("dataGridFieldingGroundBall");
        }

        public FieldingGroundBallView()
        {
            // This must come first because it assigns the grid field that the loop reads.
            InitializeComponent();

            var border = new Thickness(0, 0, 1, 0);

            // Frozen leading columns get no command and no border.
            foreach (var col in dataGridFieldingGroundBall.Columns.Skip(dataGridFieldingGroundBall.FrozenColumnCount))
            {
                var name = col.Binding.GetBindingPath().Split('.').ToArray();
                col.CellCommandBinding = new global::Avalonia.Data.Binding("VideoCommand", global::Avalonia.Data.BindingMode.Default);
                // Path segments one and two are joined and parsed. A path with fewer than three
                // segments, or no matching enum name, throws.
                col.CellCommandParameterBinding = Enum.Parse(typeof(FieldingReportColumn), name[1] + name[2]);
                col.CellBorderThickness = border;
            }
        }
    }
}
