using System.Runtime.CompilerServices;
using ReactiveUI;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.MultiGame;

/// <summary>
/// Model for a Zone/Spray chart.
/// </summary>
/// <typeparam name="TPitch">The type of the at-bat event wrapper shown in the chart.</typeparam>
public interface IZoneSprayChart<TPitch> : IZoneSprayChart where TPitch : IAtBatEventWrapper
{
    /// <summary>
    /// All pitches that will be shown in the report. The use of this collection, like assigning
    /// or editing will be reflected in the <see cref="Pitches"/> property.
    /// </summary>
    IReactiveList<TPitch> AllPitches { get; }

    /// <summary>
    /// The pitches that are filtered. This list is pulled from <see cref="AllPitches"/>.
    /// <br />
    /// <br />
    /// * Flags
    /// * - - Modifications are not reflected in <see cref="AllPitches"/>.
    /// </summary>
    IFilterableCollection<TPitch> Pitches { get; }
}
