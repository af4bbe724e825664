/*
 * Loads the view's XAML, then wires each non-frozen grid column so clicking a cell runs the row's
 * VideoCommand, passing a HittingApproachReportColumn value read from that column's binding path.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using ReactiveUI;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Client;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Resources.Core;

namespace Pelberia.Baseball.App.DataPanel.Hitting
{
    public sealed partial class HittingFlareView : ReportViewControl<HittingApproachReportLineViewModel>
    {
        private Pelberia.Controls.DataGrid dataGridHittingFlare;

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            dataGridHittingFlare = this.FindControl<Pelberia.Controls.DataGrid>("dataGridHittingFlare");
        }

        public HittingFlareView()
        {
            InitializeComponent();

            // Frozen leading columns are skipped and get no command, parameter or border.
            foreach (var col in dataGridHittingFlare.Columns.Skip(dataGridHittingFlare.FrozenColumnCount))
            {
                var path = col.Binding.GetBindingPath().Split('.').ToArray();
                col.CellCommandBinding = new Avalonia.Data.Binding("VideoCommand");
                // Joins the second and third path segments, so "A.B.C" parses as "BC"; fewer than
                // three segments or an unmatched name throws, failing construction.
                col.CellCommandParameterBinding = Enum.Parse<HittingApproachReportColumn>(path[1] + path[2]);
                col.CellBorderThickness = new Thickness(0, 0, 1, 0);
            }
        }
    }
}
