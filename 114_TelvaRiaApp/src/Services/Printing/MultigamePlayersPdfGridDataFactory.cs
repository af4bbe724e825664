/*
 * Describes the players statistics table as a column set on a PrintGridBuilder and turns a list of
 * player rows into paged grid contexts. GetGridPagesPromise sets the margins, the fixed columns,
 * an optional team column and the caller's column order. It builds all pages at once and wraps the
 * builder and result in a PagePrintPromise. GetGridPages is a shortcut that returns only the built
 * page contexts as an array, without the team column.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using TelvaRia.App.Extensions;
using TelvaRia.Controls.Converters;
using Pelberia.HeatMap.Model;
using System.Collections.Generic;
using System.Linq;

namespace TelvaRia.App.Services.Printing
{
    public class MultigamePlayersPdfGridDataFactory : IMultigamePlayersPdfGridDataFactory
    {
        /// <summary>
        /// Used by 17 of the 18 fixed columns, so the grid is 17 x 55 + 180 = 1115 wide before
        /// margins, or 1295 with the team column.
        /// </summary>
        private const double StandardColumnWidth = 55;
        private const double WideColumnWidth = 180;

        public PagePrintContext[] GetGridPages(
            IReadOnlyCollection<MGFGPStatInfoBase> viewModels,
            IReadOnlyCollection<string> orderedColumnKeys,
            int maxRowsTotalHeight,
            int maxColumns
        )
        {
            // Passes false for showTeamColumn, so pages from this method never have the team
            // column.
            IReadOnlyCollection<PagePrintContext>? pages = this
                .GetGridPagesPromise(viewModels, orderedColumnKeys, false, maxRowsTotalHeight, maxColumns)
                .GetPagesContexts().Pages;

            // Null when the built set has no Pages collection; otherwise the pages are copied into
            // an array.
            return pages is null
                ? null
                : [.. pages];
        }

        public PagePrintPromise GetGridPagesPromise(
            IReadOnlyCollection<MGFGPStatInfoBase> viewModels,
            IReadOnlyCollection<string> orderedColumnKeys,
            bool showTeamColumn,
            int maxRowsTotalHeight,
            int maxColumns
        )
        {
            // Thickness(40, 0) gives 40 on the left and right and nothing on top or bottom.
            var pageMargin = new Thickness(40, 0);
            // Each columnKey is the row property's name via nameof, so orderedColumnKeys must use
            // those names for ApplyColumnsOrder to find the columns. When requested, the team
            // column is added right after Name, before the caller's order is applied.
            PrintGridBuilder<MGFGPStatInfoBase> builder = new PrintGridBuilder<MGFGPStatInfoBase>(maxRowsTotalHeight, maxColumns)
                .WithGridMargin(pageMargin)
                .AddColumn("#", vm => vm.Order, columnKey: nameof(MGFGPStatInfoBase.Order), width: StandardColumnWidth)
                .AddColumn("Name", vm => vm.Name, null, (vm, value) => GetNameCellControl(value, WideColumnWidth), columnKey: nameof(MGFGPStatInfoBase.Name), width: WideColumnWidth)
                .When(showTeamColumn, AddTeamColumn)
                .AddColumn("Points", vm => vm.TotalPoints, columnKey: nameof(MGFGPStatInfoBase.TotalPoints), width: StandardColumnWidth)
                .AddColumn("FGm", vm => vm.FGmiss, columnKey: nameof(MGFGPStatInfoBase.FGmiss), width: StandardColumnWidth)
                .AddColumn("FGM", vm => vm.FGM, columnKey: nameof(MGFGPStatInfoBase.FGM), width: StandardColumnWidth)
                .AddColumn("FGA", vm => vm.FGA, columnKey: nameof(MGFGPStatInfoBase.FGA), width: StandardColumnWidth)
                .AddColumn("FG%", vm => vm.FGP, columnKey: nameof(MGFGPStatInfoBase.FGP), width: StandardColumnWidth)
                .AddColumn("2FGM", vm => vm.FGM2, columnKey: nameof(MGFGPStatInfoBase.FGM2), width: StandardColumnWidth)
                .AddColumn("2FGA", vm => vm.FGA2, columnKey: nameof(MGFGPStatInfoBase.FGA2), width: StandardColumnWidth)
                .AddColumn("2FG%", vm => vm.FGP2, columnKey: nameof(MGFGPStatInfoBase.FGP2), width: StandardColumnWidth)
                .AddColumn("3FGm", vm => vm.FGmiss3, columnKey: nameof(MGFGPStatInfoBase.FGmiss3), width: StandardColumnWidth)
                .AddColumn("3FGM", vm => vm.FGM3, columnKey: nameof(MGFGPStatInfoBase.FGM3), width: StandardColumnWidth)
                .AddColumn("3FGA", vm => vm.FGA3, columnKey: nameof(MGFGPStatInfoBase.FGA3), width: StandardColumnWidth)
                .AddColumn("3FG%", vm => vm.FGP3, columnKey: nameof(MGFGPStatInfoBase.FGP3), width: StandardColumnWidth)
                .AddColumn("%SF", vm => vm.SFP, columnKey: nameof(MGFGPStatInfoBase.SFP), width: StandardColumnWidth)
                .AddColumn("%+1", vm => vm.AND1P, columnKey: nameof(MGFGPStatInfoBase.AND1P), width: StandardColumnWidth)
                .AddColumn("%BLK", vm => vm.BLKP, columnKey: nameof(MGFGPStatInfoBase.BLKP), width: StandardColumnWidth)
                .AddColumn<NumberToStringValueConverter>("%ASTd", vm => vm.FASTP, width: StandardColumnWidth, columnKey: nameof(MGFGPStatInfoBase.FASTP))
                .ApplyColumnsOrder(orderedColumnKeys);

            // All pages are built here, before the promise exists and before any first page number
            // or vertical page count is set through it.
            MGFGPStatInfoBase[] viewModelsArray = [.. viewModels];
            PagePrintContextSet pageContextSet = builder.BuildMany(viewModelsArray);
            return new PagePrintPromise(builder, pageContextSet);
        }

        private PrintGridBuilder<MGFGPStatInfoBase> AddTeamColumn(PrintGridBuilder<MGFGPStatInfoBase> builder)
        {
            return builder
                .AddColumn("Team", vm => ((MGPlayerStatInfo)(object)vm).TeamName, null, (vm, value) => GetNameCellControl(value, WideColumnWidth), columnKey: nameof(MGPlayerStatInfo.TeamName), width: WideColumnWidth);
        }

        private Control GetNameCellControl(string textValue, double width)
        {
            var control = new TextBlock
            {
                Text = textValue,
                Margin = new Thickness(20, 10),
                VerticalAlignment = VerticalAlignment.Center,
                Width = width - 40,
                ClipToBounds = true,
            };

            return control;
        }
    }
}
