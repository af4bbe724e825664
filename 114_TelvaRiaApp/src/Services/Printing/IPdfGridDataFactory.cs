/*
 * Turns view models into an array of grid page contexts, bounded by ordered columns, total row
 * height and column count.
 */
using System.Collections.Generic;

namespace TelvaRia.App.Services.Printing;

public interface IPdfGridDataFactory<T>
{
    PagePrintContext[] GetGridPages(
        IReadOnlyCollection<T> viewModels,
        IReadOnlyCollection<string> orderedColumnKeys,
        int maxRowsTotalHeight,
        int maxColumns);
}
