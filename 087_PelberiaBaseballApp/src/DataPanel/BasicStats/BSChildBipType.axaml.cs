/*
 * Sets up each non-frozen column of the grid loaded from XAML so that its cells run VideoCommand.
 * The command parameter is a BasicStatsReportColumn value named from the column's binding path,
 * and those cells get a right-only border.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System;
using System.Linq;
using Avalonia;
using Pelberia.Baseball.Resources;

// ReSharper disable once CheckNamespace
namespace Pelberia.Baseball.App.DataPanel.BasicStats
{
    public sealed partial class BSChildBipType : ReportViewControl<Core.ViewModels.DataPanel.BasicStatsReportViewModel>
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);
        private Pelberia.Controls.DataGrid dataGrid => this.FindControl<Pelberia.Controls.DataGrid>("dataGrid")!;

        public BSChildBipType()
        {
            // Must run before the loop, since the grid and its columns come from the loaded XAML.
            InitializeComponent();

            var noBorderThickness = new global::Avalonia.Thickness(0, 0, 1, 0);

            foreach (var column in dataGrid.Columns.Skip(dataGrid.FrozenColumnCount))
            {
                var fieldNameParts = column.Binding.GetBindingPath().Split('.').ToArray();
                column.CellCommandBinding = new global::Avalonia.Data.Binding("VideoCommand");
                // For a path "X.Y.Hits", segment 2 is "Hits", giving BipTypeHits; fewer than three
                // segments or an unknown name throws.
                column.CellCommandParameterBinding = Enum.Parse(typeof(Model.DataPanel.BasicStatsReportColumn),
                    "BipType" + fieldNameParts[2]);
                column.CellBorderThickness = noBorderThickness;
            }
        }
    }
}
