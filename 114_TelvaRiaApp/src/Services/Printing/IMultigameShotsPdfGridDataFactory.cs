using System.Collections.Generic;
using Pelberia.HeatMap.Model;

namespace TelvaRia.App.Services.Printing;

public interface IMultigameShotsPdfGridDataFactory : IPdfGridDataFactory<MGShotStatInfo>
{
    /// <summary>
    /// Row space is given as a total height, as for the player tables.
    /// </summary>
    PagePrintPromise GetGridPagesPromise(
        IReadOnlyCollection<MGShotStatInfo> viewModels,
        IReadOnlyCollection<string> orderedColumnKeys,
        int maxRowsTotalHeight,
        int maxColumns);
}
