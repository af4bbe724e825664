/*
 * Describes the per-shot table on a PrintGridBuilder and builds all of its pages at once from the
 * given shot rows. GetGridPagesPromise fixes the column set, the margins and the caller's column
 * order, and returns the builder and the built page set as a PagePrintPromise. GetGridPages
 * returns only the built page contexts. Player and play string cells use custom left-aligned text
 * controls.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using TelvaRia.App.Extensions;
using Pelberia.HeatMap.Model;
using System.Collections.Generic;
using System.Linq;

namespace TelvaRia.App.Services.Printing
{
    public class MultigameShotsPdfGridDataFactory : IMultigameShotsPdfGridDataFactory
    {
        private const double StandardColumnWidth = 50;
        private const double WideColumnWidth = 160;
        /// <summary>
        /// The play string column alone is wider than the other seven combined (4 x 50 + 70 + 200 +
        /// 160 = 630), giving 1410 in all before margins.
        /// </summary>
        private const double PlayStringColumnWidth = 780;

        public PagePrintContext[] GetGridPages(
            IReadOnlyCollection<MGShotStatInfo> viewModels,
            IReadOnlyCollection<string> orderedColumnKeys,
            int maxRowsTotalHeight,
            int maxColumns
        )
        {
            IReadOnlyCollection<PagePrintContext>? pages = this
                .GetGridPagesPromise(viewModels, orderedColumnKeys, maxRowsTotalHeight, maxColumns)
                .GetPagesContexts().Pages;

            // Null when the built set has no Pages collection; otherwise the pages are copied into
            // an array.
            return pages is null
                ? null
                : [.. pages];
        }

        public PagePrintPromise GetGridPagesPromise(
            IReadOnlyCollection<MGShotStatInfo> viewModels,
            IReadOnlyCollection<string> orderedColumnKeys,
            int maxRowsTotalHeight,
            int maxColumns
        )
        {
            var pageMargin = new Thickness(40, 0);
            // "{0:d}" formats the game date with the standard short date pattern; only the Date
            // column uses this converter.
            StringFormatValueConverter shortDateFormatConverter = new("{0:d}", null);

            // Defines 8 columns, the ShotMaxColumns value the page content factory passes in. The
            // keys are property names via nameof so that ApplyColumnsOrder can match
            // orderedColumnKeys.
            PrintGridBuilder<MGShotStatInfo> builder = new PrintGridBuilder<MGShotStatInfo>(maxRowsTotalHeight, maxColumns)
                .WithGridMargin(pageMargin)
                .AddColumn("#", vm => vm.Order, columnKey: nameof(MGShotStatInfo.Order), width: StandardColumnWidth)
                .AddColumn("Date", vm => vm.GameDate, shortDateFormatConverter, width: 70, columnKey: nameof(MGShotStatInfo.GameDate))
                .AddColumn("Game", vm => vm.GameName, width: 200, columnKey: nameof(MGShotStatInfo.GameName))
                .AddColumn("Player", vm => vm.PlayerName, null, (vm, value) => GetLeftAlignedCellControl(value, WideColumnWidth), columnKey: nameof(MGShotStatInfo.PlayerName), width: WideColumnWidth)
                .AddColumn("Clock", vm => vm.GameClock, columnKey: nameof(MGShotStatInfo.GameClock), width: StandardColumnWidth)
                .AddColumn("Result", vm => vm.ShotResults, columnKey: nameof(MGShotStatInfo.ShotResults), width: StandardColumnWidth)
                .AddColumn("Distance", vm => vm.DistanceTitle, columnKey: nameof(MGShotStatInfo.DistanceTitle), width: StandardColumnWidth)
                .AddColumn("Play String", vm => vm.PlayString, null, (vm, value) => GetPlayStringCellControl(value, PlayStringColumnWidth), columnKey: nameof(MGShotStatInfo.PlayString), width: PlayStringColumnWidth)
                .ApplyColumnsOrder(orderedColumnKeys);

            MGShotStatInfo[] viewModelsArray = [.. viewModels];
            PagePrintContextSet pageContextSet = builder.BuildMany(viewModelsArray);

            return new PagePrintPromise(builder, pageContextSet);
        }

        private static Control GetLeftAlignedCellControl(string textValue, double width)
        {
            const double padding = 20;
            var control = new TextBlock
            {
                Text = textValue,
                TextAlignment = TextAlignment.Left,
                Margin = new Thickness(padding, 10),
                VerticalAlignment = VerticalAlignment.Center,
                Width = width - padding * 2,
                ClipToBounds = true,
            };
            return control;
        }

        private Control GetPlayStringCellControl(string textValue, double width)
        {
            const double padding = 20;
            var textBlock = new TextBlock
            {
                Text = textValue,
                Margin = new Thickness(padding, 0),
                VerticalAlignment = VerticalAlignment.Center,
                Width = width - padding * 2,
                TextWrapping = TextWrapping.Wrap,
                TextAlignment = TextAlignment.Left,
            };

            var control = new Border
            {
                Child = textBlock,
                VerticalAlignment = VerticalAlignment.Center,
                Height = 35,
                ClipToBounds = true,
            };

            return control;
        }
    }
}
