/*
 * Builds the items for each page of a multi-game PDF: a filtering summary page, heat map, shooting
 * zone and shot map pages taken from a live heat map visual tree, and paged player and shot grids.
 * The three map methods first switch the heat map root's show type (and, for zones, its zone
 * definition). They then share one layout routine that places a compact team filter summary, an
 * optional legend and the map's view box on the page. Grid pages go to the players and shots grid
 * factories, which receive this class's row-height and column limits and return a promise whose
 * pages are already built.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.VisualTree;
using TelvaRia.App.Extensions;
using TelvaRia.App.Utilities;
using TelvaRia.Controls.HeatMap;
using TelvaRia.Core.ViewModels.Printing.Multigame;
using TelvaRia.Model.HeatMap.Contracts;
using Pelberia.HeatMap.Model;
using System;
using System.Collections.Generic;

namespace TelvaRia.App.Services.Printing
{
    public class MultigamePdfPageContentFactory : IMultigamePdfPageContentFactory
    {
        /// <summary>
        /// Passed to both grid factories as the total row height allowed per page.
        /// </summary>
        private const int MaxRowsTotalHeight = 790;
        /// <summary>
        /// Equals the players grid's column count when the team column is shown; there are 18
        /// columns without it.
        /// </summary>
        private const int PlayerMaxColumns = 19;
        private const int ShotMaxColumns = 8;
        /// <summary>
        /// Map width on landscape pages; portrait pages use the page width minus both side margins
        /// instead.
        /// </summary>
        private const double HeatMapWidth = 750.0;

        private readonly IMultigamePdfControlsFactory _controlsFactory;
        private readonly IMultigamePlayersPdfGridDataFactory _playersGridFactory;
        private readonly IMultigameShotsPdfGridDataFactory _shotsGridFactory;
        private readonly Core.ViewModels.Filters.Team.ITeamFilterSelectionProvider _teamFilterSelectionProvider;

        public MultigamePdfPageContentFactory(
            IMultigamePdfControlsFactory controlsFactory,            
            IMultigamePlayersPdfGridDataFactory playersGridFactory,
            IMultigameShotsPdfGridDataFactory shotsGridFactory,
            Core.ViewModels.Filters.Team.ITeamFilterSelectionProvider teamFilterSelectionProvider)
        {
            _controlsFactory = controlsFactory;
            _playersGridFactory = playersGridFactory;
            _shotsGridFactory = shotsGridFactory;
            _teamFilterSelectionProvider = teamFilterSelectionProvider;
        }

        public PdfRenderableItem[] CreateFilteringSummaryPageContent()
        {
            var control = _controlsFactory.GetFilteringSummary();
            PdfRenderableItem headerRenderableItem = control.ToRenderableItem();
            return [headerRenderableItem];
        }

        public PdfRenderableItem[] CreateHeatMapPageContent(Visual heatMapRoot, Size pageSize)
        {
            // The show type is set on the shared root in place and stays set after the call, so
            // each map page method sets its own type before rendering.
            MultiGameHeatMapControlsHelper.SetMultiGameShowType(heatMapRoot, MultiGameShowType.HeatMap);
            return CreateHeatMapPageContentBase(heatMapRoot, pageSize);
        }

        public PdfRenderableItem[] CreateShootingZonesPageContent(Visual heatMapRoot, Size pageSize, MultigameZonesOption zonesOption)
        {
            // The show type is set before the switch, so an unsupported option throws with the
            // root already switched to zones.
            MultiGameHeatMapControlsHelper.SetMultiGameShowType(heatMapRoot, MultiGameShowType.Zones);

            // Maps the zones option to the key the heat map controls select a zone definition by;
            // any other enum value throws NotSupportedException.
            string definitionKey = zonesOption switch
            {
                MultigameZonesOption.Zones11 => "11",
                MultigameZonesOption.Zones16 => "16",
                MultigameZonesOption.Zones40 => "40",
                _ => throw new NotSupportedException($"{zonesOption} is not supported."),
            };
            MultiGameHeatMapControlsHelper.SetSelectedZoneDefinition(heatMapRoot, definitionKey);

            return CreateHeatMapPageContentBase(heatMapRoot, pageSize);
        }

        public PdfRenderableItem[] CreateShotsMapPageContent(Visual heatMapRoot, Size pageSize)
        {
            MultiGameHeatMapControlsHelper.SetMultiGameShowType(heatMapRoot, MultiGameShowType.GameShots);
            return CreateHeatMapPageContentBase(heatMapRoot, pageSize, false);
        }

        public PagePrintPromise GetPlayersDataPagesContentPromise(
            IEnumerable<MGFGPStatInfoBase> players,
            IReadOnlyCollection<string> orderedColumnKeys,
            bool showTeamColumn)
        {
            // Materializes the sequence once so the grid factory receives a fixed collection.
            MGFGPStatInfoBase[] playersArray = [.. players];
            return _playersGridFactory.GetGridPagesPromise(playersArray, orderedColumnKeys, showTeamColumn, MaxRowsTotalHeight, PlayerMaxColumns);
        }

        public PagePrintPromise GetShotsDataPagesContentPromise(
            IEnumerable<MGShotStatInfo> shotsData,
            IReadOnlyCollection<string> orderedColumnKeys)
        {
            MGShotStatInfo[] shotsArray = [.. shotsData];
            return _shotsGridFactory.GetGridPagesPromise(shotsArray, orderedColumnKeys, MaxRowsTotalHeight, ShotMaxColumns);
        }        

        private PdfRenderableItem[] CreateHeatMapPageContentBase(
            Visual heatMapRoot,
            Size pageSize,
            bool includeLegend = true)
        {            
            const double horizontalMargin = 40.0;
            // Only the Y value of this point is used: 160 is the top edge where the legend starts,
            // or where the map starts when there is no legend.
            var heatMapOffset = new Point(horizontalMargin, 160.0);
            // Portrait pages (width below height) fit the map between the 40-unit side margins.
            // For example, a 595 x 842 page gives 595 - 80 = 515. Landscape or square pages use
            // the fixed 750.
            double heatMapMaxWidth = pageSize.Width < pageSize.Height
                ? pageSize.Width - 2 * horizontalMargin
                : HeatMapWidth;

            // Only the view box node is rendered as the map, not the whole root.
            var heatMapViewbox = heatMapRoot.FindVisualNodeOrThrow<Viewbox>("rootViewBox");
            Core.ViewModels.Filters.Team.TeamFilterSelection teamFilterSelection = _teamFilterSelectionProvider.GetFilterSelection();
            // The compact team filter summary is the first item in both branches and gets no
            // explicit offset here.
            PdfRenderableItem teamFilterSelectionItem = _controlsFactory.GetTeamFilteringCompactSummary(teamFilterSelection)
                .ToRenderableItem();

            if (includeLegend)
            {
                PdfRenderableItem legendRenderableItem = heatMapRoot
                    .FindVisualNodeOrThrow<LegendLayer>("LegendLayer")
                    .ToRenderableItem();
                // The legend keeps its own size (stretched to the map's width it would fill the
                // page and push the map off it).
                CenterRenderableItem(legendRenderableItem, heatMapOffset.Y, pageSize);

                // The map is scaled before it is centered, so the centering measurement is taken
                // after Scale is set. It is then placed at the legend's measured bottom edge.
                PdfRenderableItem heatMapRenderableItem = heatMapViewbox.ToRenderableItem();
                SetStretchXScale(heatMapRenderableItem, heatMapMaxWidth);
                SetHeatMapOffset(heatMapRenderableItem, legendRenderableItem, pageSize);

                return [teamFilterSelectionItem, legendRenderableItem, heatMapRenderableItem];
            }
            else
            {
                PdfRenderableItem heatMapRenderableItem = heatMapViewbox.ToRenderableItem();
                SetStretchXScale(heatMapRenderableItem, heatMapMaxWidth);
                CenterRenderableItem(heatMapRenderableItem, heatMapOffset.Y, pageSize);

                return [teamFilterSelectionItem, heatMapRenderableItem];
            }
        }

        private void SetStretchXScale(PdfRenderableItem renderableItem, double targetWidth)
        {
            Rect size = renderableItem.MeasureUIStacked();
            // Uniform factor from the measured width. For example, a 500-wide map with a 750
            // target gets 1.5 on both axes, so its height grows in proportion.
            double scale = targetWidth / size.Width;
            renderableItem.Scale = new Vector(scale, scale);
        }

        private void SetHeatMapOffset(
            PdfRenderableItem heatMapRenderableItem,
            PdfRenderableItem legendRenderableItem,
            Size pageSize)
        {
            Rect legendSize = legendRenderableItem.MeasureUIStacked();

            // The map's top is set to the Bottom of the legend's measured rectangle, so the map
            // sits directly under the legend.
            CenterRenderableItem(heatMapRenderableItem, legendSize.Bottom, pageSize);
        }

        private void CenterRenderableItem(PdfRenderableItem renderableItem, double offsetY, Size pageSize)
        {
            Rect heatMapSize = renderableItem.MeasureUIStacked();
            // Horizontal centering. For example, a 750-wide item on an 842-wide page starts at
            // (842 - 750) / 2 = 46.
            double heatMapOffsetX = (pageSize.Width - heatMapSize.Width) / 2;
            var heatMapOffset = new Point(heatMapOffsetX, offsetY);
            renderableItem.StartOffset = heatMapOffset;
        }
    }
}
