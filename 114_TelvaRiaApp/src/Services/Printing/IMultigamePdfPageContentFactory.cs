/*
 * Produces the content of multigame PDF pages as arrays of renderable items, one method per page
 * kind. The heat map, shooting zones and shots map methods each take a visual root and a page
 * size, and the shooting zones method also takes a zones option. Data tables come back as page
 * print promises built from player or shot rows and ordered column keys.
 */
using Avalonia;
using Avalonia.VisualTree;
using TelvaRia.Core.ViewModels.Printing.Multigame;
using Pelberia.HeatMap.Model;

namespace TelvaRia.App.Services.Printing;

public interface IMultigamePdfPageContentFactory
{
    PdfRenderableItem[] CreateFilteringSummaryPageContent();
    PdfRenderableItem[] CreateHeatMapPageContent(Visual heatMapRoot, Size pageSize);
    PdfRenderableItem[] CreateShootingZonesPageContent(Visual heatMapRoot, Size pageSize, MultigameZonesOption zonesOption);
    PdfRenderableItem[] CreateShotsMapPageContent(Visual heatMapRoot, Size pageSize);
    /// <summary>
    /// Only the players table takes the team-column flag; the shots table has no such switch.
    /// </summary>
    PagePrintPromise GetPlayersDataPagesContentPromise(
        IEnumerable<MGFGPStatInfoBase> players,
        IReadOnlyCollection<string> orderedColumnKeys,
        bool showTeamColumn);
    PagePrintPromise GetShotsDataPagesContentPromise(
        IEnumerable<MGShotStatInfo> shotsData,
        IReadOnlyCollection<string> orderedColumnKeys);
}
