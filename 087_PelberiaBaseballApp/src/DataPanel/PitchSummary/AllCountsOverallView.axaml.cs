/*
 * Loads the grid from XAML, then, for each non-frozen column, binds every cell to the row's
 * VideoCommand with the report column named by the last segment of the column's binding path as
 * parameter, and gives the cell a right-only border.
 */
using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using ReactiveUI;
using Serilog;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Resources;
using Pelberia.Controls;
using Pelberia.Infrastructure.Logger.Serilog;

namespace Pelberia.Baseball.App.DataPanel.PitchSummary
{
    public sealed partial class AllCountsOverallView : ReportViewControl<PitchSummaryReportViewModel>
    {
        private Pelberia.Controls.DataGrid dataGridAllCounts;

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            dataGridAllCounts = this.FindControl<Pelberia.Controls.DataGrid>("dataGridAllCounts");
        }

        public AllCountsOverallView()
        {
            // Must run first so that dataGridAllCounts is assigned before the loop reads its
            // columns.
            InitializeComponent();

            var cellBorderThickness = new Thickness(0, 0, 1, 0);

            // Frozen leading columns get no command and no border change.
            foreach (var dataGridColumn in dataGridAllCounts.Columns.Skip(dataGridAllCounts.FrozenColumnCount))
            {
                var bindingParts = dataGridColumn.Binding
                    .GetBindingPath()
                    .Split('.')
                    .ToArray();

                dataGridColumn.CellCommandBinding = new Binding("VideoCommand");

                // The last path segment must name a PitchSummaryReportColumn, or Enum.Parse
                // throws; for example, the path A.B parses B. Paths with any other segment count
                // get no command parameter.
                switch (bindingParts.Count())
                {
                    case 2:
                        dataGridColumn.CellCommandParameterBinding = Enum.Parse(typeof(PitchSummaryReportColumn), bindingParts[1]);
                        break;
                    case 3:
                        dataGridColumn.CellCommandParameterBinding = Enum.Parse(typeof(PitchSummaryReportColumn), bindingParts[2]);
                        break;
                }

                dataGridColumn.CellBorderThickness = cellBorderThickness;
            }
        }
    }
}
