using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters.Pickoff;

/// <summary>
/// One outcome of the pickoff filter (attempts, outs or errors) with its options, all bases then first, second and
/// third base, as the pickoff filter's view lists them for the pitcher and for the catcher.
/// </summary>
public sealed class PickoffBases(Pickoff pickoff, IEnumerable<IFilterFacet<IMultiGameAtBatEvent>> pickoffNBase)
{
    public Pickoff Pickoff { get; } = pickoff;

    public IEnumerable<IFilterFacet<IMultiGameAtBatEvent>> PickoffNBase { get; } = pickoffNBase;
}
