/*
 * Declares the read-only lists of a heat-map grid, plus a covariant variant whose Cells list uses
 * the concrete cell type.
 */
using ReactiveUI;

namespace Pelberia.Core.HeatMap;

public interface IHMGrid : IReactiveObject
{
    IReadOnlyReactiveList<HMCell> Cells { get; }
    IReadOnlyReactiveList<HMGridColumn> Columns { get; }
    IReadOnlyReactiveList<HMGridRow> Rows { get; }
}

public interface IHMGrid<out TCell> : IHMGrid
    where TCell : HMCell
{
    new IReadOnlyReactiveList<TCell> Cells { get; }
}
