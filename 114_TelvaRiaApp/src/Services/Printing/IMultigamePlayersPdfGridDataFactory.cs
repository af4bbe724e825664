/*
 * Adds a promise-returning grid method for player rows to the generic factory, with an extra
 * team-column flag alongside the same height and column limits.
 */
using System.Collections.Generic;
using Pelberia.HeatMap.Model;

namespace TelvaRia.App.Services.Printing;

public interface IMultigamePlayersPdfGridDataFactory : IPdfGridDataFactory<MGFGPStatInfoBase>
{
    PagePrintPromise GetGridPagesPromise(
        IReadOnlyCollection<MGFGPStatInfoBase> viewModels,
        IReadOnlyCollection<string> orderedColumnKeys,
        bool showTeamColumn,
        int maxRowsTotalHeight,
        int maxColumns);
}
