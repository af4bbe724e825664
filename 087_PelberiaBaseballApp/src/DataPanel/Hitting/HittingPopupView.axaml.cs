/*
 * Loads the popup grid from XAML, then makes each non-frozen column's cells run the row's
 * VideoCommand with a report-column value taken from the column's binding path.
 */
using Avalonia.Markup.Xaml;
using System;
using System.Linq;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Avalonia;
using Avalonia.Data;
using Avalonia.Controls;
using Pelberia.Baseball.Model.DataPanel;

namespace Pelberia.Baseball.App.DataPanel.Hitting
{
    public sealed partial class HittingPopupView : ReportViewControl<HittingApproachReportLineViewModel>
    {
        private Pelberia.Controls.DataGrid dataGridHittingPopup;

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            dataGridHittingPopup = this.FindControl<Pelberia.Controls.DataGrid>("dataGridHittingPopup");
        }

        public HittingPopupView()
        {
            InitializeComponent();

            // One-unit border on the right edge only, shared by all columns.
            var leftBorder = new global::Avalonia.Thickness(0, 0, 1, 0);

            foreach (var column in dataGridHittingPopup.Columns.Skip(dataGridHittingPopup.FrozenColumnCount))
            {
                var path = column.Binding.GetBindingPath().Split('.').ToArray();
                column.CellCommandBinding = new Binding { Path = "VideoCommand" };
                // Joins the second and third path segments, so A.B.C parses as "BC"; Enum.Parse
                // throws when no member matches.
                column.CellCommandParameterBinding =
                    Enum.Parse(typeof(HittingApproachReportColumn), path[1] + path[2]);
                column.CellBorderThickness = leftBorder;
            }
        }
    }
}
