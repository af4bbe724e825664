using System.Collections.Generic;
using Pelberia.HeatMap.Model;

namespace TelvaRia.App.Services.Printing;

public interface IMultigameShotsPdfGridDataFactory : IPdfGridDataFactory<MGShotStatInfo>
{
    /// <summary>
    /// Shot tables are limited by a row count rather than by height.
    /// </summary>
    PagePrintPromise GetGridPagesPromise(
        IReadOnlyCollection<MGShotStatInfo> viewModels,
        IReadOnlyCollection<string> orderedColumnKeys,
        int maxRows,
        int maxColumns);
}
