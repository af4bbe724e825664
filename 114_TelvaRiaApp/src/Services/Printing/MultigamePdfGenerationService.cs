/*
 * Turns the print options and data of MultigamePdfArgs into one PDF in two passes: first it plans
 * every page, then it writes them. Map pages are planned as delegates that take the builder and a
 * page label, so the total page count is known before any builder exists. Table pages are planned
 * as promises whose first page number and the document total are set before writing, because the
 * builder reads their labels as it adds them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using TelvaRia.App.Utilities;
using TelvaRia.Core.Services.Printing;
using TelvaRia.Core.ViewModels.Printing.Multigame;
using Pelberia.Common;
using Pelberia.Pdf;

namespace TelvaRia.App.Services.Printing;

/// <summary>
/// Saves the multi-game report with the pages its print options choose, in this order: the
/// filtering summary, the heat map, the 11, 16 and 40 shooting zones, the shots map, then the
/// players, defenders, play types and shots tables. Pages are numbered through the whole document.
/// </summary>
public class MultigamePdfGenerationService : PdfGenerationServiceBase, IPdfGenerationService<MultigamePdfArgs>
{
    private readonly IMultigamePdfBuildersFactory _buildersFactory;
    private readonly IMultigamePdfPageContentFactory _contentFactory;

    public MultigamePdfGenerationService(
        IMultigamePdfBuildersFactory buildersFactory,
        IMultigamePdfPageContentFactory contentFactory,
        IMessageBoxService messageBoxService)
        : base(messageBoxService)
    {
        _buildersFactory = buildersFactory;
        _contentFactory = contentFactory;
    }

    public Task<bool> SaveToPdf(string title, MultigamePdfArgs args, string path)
    {
        var option = args.PrintOption;
        // Every page, map or table, uses this one page size, taken from the defaults.
        var settings = new PdfDocumentSettings { PageSize = PdfDocumentSettings.Default.PageSize };
        var pageSize = settings.PageSize;

        // The filtering summary is always listed, so there is at least one map page and page 1 is
        // always the summary.
        var mapPages = new List<Action<IMultigamePdfDocumentBuilder, string>> { (b, label) => b.AddFilteringSummaryPage(pageSize, label) };
        if (option.HasFlag(MultigamePrintOption.HeatMap))
            mapPages.Add((b, label) => b.AddHeatMapPage(args.HeatMap, pageSize, label));
        if (option.HasFlag(MultigamePrintOption.Zones11))
            mapPages.Add((b, label) => b.AddShootingZones11Page(args.HeatMap, pageSize, label));
        if (option.HasFlag(MultigamePrintOption.Zones16))
            mapPages.Add((b, label) => b.AddShootingZones16Page(args.HeatMap, pageSize, label));
        if (option.HasFlag(MultigamePrintOption.Zones40))
            mapPages.Add((b, label) => b.AddShootingZones40Page(args.HeatMap, pageSize, label));
        if (option.HasFlag(MultigamePrintOption.ShotsMap))
            mapPages.Add((b, label) => b.AddShotsMapPage(args.HeatMap, pageSize, label));

        var tables = new List<PagePrintPromise>();
        // A table is planned only when its flag is set and its rows are non-null and non-empty;
        // the defenders call differs only in passing true, and play types reuse the players'
        // column keys.
        if (option.HasFlag(MultigamePrintOption.PlayersData) && args.Players?.Any() == true)
            tables.Add(_contentFactory.GetPlayersDataPagesContentPromise(args.Players, args.PlayersOrderedColumnKeys, false));
        if (option.HasFlag(MultigamePrintOption.DefendersData) && args.Defenders?.Any() == true)
            tables.Add(_contentFactory.GetPlayersDataPagesContentPromise(args.Defenders, args.PlayersOrderedColumnKeys, true));
        if (option.HasFlag(MultigamePrintOption.TypesData) && args.PlayTypes?.Any() == true)
            tables.Add(_contentFactory.GetPlayersDataPagesContentPromise(args.PlayTypes, args.PlayersOrderedColumnKeys, false));
        // PrintSelectedShots swaps in the selected shots for the whole shots table.
        var shots = args.PrintSelectedShots ? args.SelectedShotsData : args.ShotsData;
        if (option.HasFlag(MultigamePrintOption.ShotsData) && shots?.Any() == true)
            tables.Add(_contentFactory.GetShotsDataPagesContentPromise(shots, args.ShotsOrderedColumnKeys));
        // Promises whose page counter is empty are dropped so they take no page numbers.
        tables.RemoveAll(t => t.PagesCounter.IsEmpty);

        // Worked example: summary and heat map give 2 map pages; a players table of 3 vertical
        // pages and shots of 2 give a total of 7, with players starting at page 3 and shots at
        // page 6.
        var pagesCount = mapPages.Count + tables.Sum(t => t.PagesCounter.VerticalPagesCount);
        var nextPageNo = mapPages.Count + 1;
        foreach (var table in tables)
        {
            table.SetFirstPageNo(nextPageNo);
            table.SetVerticalPageCount(pagesCount);
            nextPageNo += table.PagesCounter.VerticalPagesCount;
        }

        // The document is written only inside this delegate, and the task from
        // ExecuteWithExceptionHandling is the method's result.
        return ExecuteWithExceptionHandling(() =>
        {
            using var documentBuilder = _buildersFactory.GetDocumentBuilder(settings);
            documentBuilder.CreateDocument(path, settings, GetPdfDocumentMetadata()).WithTitle(title);

            // Map pages are added before the tables and counted from 1, which keeps their labels
            // in line with the first page numbers given to the tables above.
            var pageNo = 1;
            foreach (var addPage in mapPages)
            {
                addPage(documentBuilder, PdfHelper.GetPageNumberingLabel(pageNo++, pagesCount));
            }

            foreach (var table in tables)
            {
                documentBuilder.AddDataTablePages(table, pageSize, title);
            }
        });
    }
}
