/*
 * Code-behind for the plate appearance report grid: once the XAML loads, every column after the
 * frozen ones binds its cell command to VideoCommand, gets a PlateAppearanceReportColumn value as
 * the command parameter, and gets a right-edge-only cell border.
 */
using Avalonia.Markup.Xaml;
using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Controls;

namespace Pelberia.Baseball.App.DataPanel
{
    public sealed partial class PlateAppearanceReportView
        : ReportViewControl<PlateAppearanceReportViewModel>
    {
        private Pelberia.Controls.DataGrid dataGrid;

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            dataGrid = this.FindControl<Pelberia.Controls.DataGrid>("dataGrid");
        }

        public PlateAppearanceReportView()
        {
            InitializeComponent();

            // Only the right edge is one unit thick; the other three sides are zero.
            var zeroTop = new Thickness(0, 0, 1, 0);
            foreach (var item in dataGrid.Columns.Skip(dataGrid.FrozenColumnCount))
            {
                var columns = item.Binding!.GetBindingPath().Split('.').ToArray();

                item.CellCommandBinding = new Binding("VideoCommand");

                // The enum name is the path's last segment: a two-segment path uses its second
                // part, a three-segment path its third, and any other count throws. Enum.Parse
                // also throws if that segment matches no enum member.
                switch (columns.Count())
                {
                    case 2:
                        item.CellCommandParameterBinding = Enum.Parse(typeof(PlateAppearanceReportColumn), columns[1] ?? "");
                        break;
                    case 3:
                        item.CellCommandParameterBinding = Enum.Parse(typeof(PlateAppearanceReportColumn), columns[2] ?? "");
                        break;
                    default:
                        throw new NullReferenceException();
                }
                item.CellBorderThickness = zeroTop;
            }
        }
    }
}
