/*
 * Builds a grid view that lets clicking a data cell send that cell's report column to the row's
 * video command. The XAML load must run before the grid lookup and the column loop, because the
 * loop reads the columns the XAML defines.
 */
using Avalonia.Markup.Xaml;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Styling;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Controls;
using System;
using System.Linq;

namespace Pelberia.Baseball.App.DataPanel.Hitting
{
    public sealed partial class HittingOtherView : ReportViewControl<HittingApproachReportLineViewModel>
    {
        private Pelberia.Controls.DataGrid dataGridHittingOther;

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            dataGridHittingOther = this.FindControl<Pelberia.Controls.DataGrid>("dataGridHittingOther");
        }

        public HittingOtherView()
        {
            InitializeComponent();

            var margin = new Thickness(0, 0, 1, 0);
            
            // Frozen leading columns are skipped and get no command, parameter or border.
            foreach (var dataGridColumn in this.dataGridHittingOther.Columns.Skip(dataGridHittingOther.FrozenColumnCount))
            {
                var columnList = dataGridColumn.Binding.GetBindingPath().Split('.').ToArray();
                dataGridColumn.CellCommandBinding = new global::Avalonia.Data.Binding("VideoCommand");
                // For a path like a.b.c, segments b and c are joined into the enum name "bc". A
                // path with fewer than three segments, or with no matching member, throws here.
                dataGridColumn.CellCommandParameterBinding = Enum.Parse(typeof (HittingApproachReportColumn), columnList[1] + columnList[2]);
                dataGridColumn.CellBorderThickness = margin;
            }
        }
    }
}
