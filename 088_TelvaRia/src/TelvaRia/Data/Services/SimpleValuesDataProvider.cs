/*
 * Turns enum values into EnumEntity lists for the filter choices. Most filters take every member
 * of their enum, sorted by each entity's OrderNo. The main play types and the two defense lists
 * take a chosen set of values in the order given.
 */
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.DefenseHalfCourt;
using TelvaRia.Model.DataFilters.DerivedFromAfterPass;
using TelvaRia.Model.DataFilters.OutOfBounds;
using TelvaRia.Model.DataFilters.PlayTypes;
using TelvaRia.Model.DataFilters.PlayTypesDriveDirections;
using TelvaRia.Model.DataFilters.ShotDistances;
using TelvaRia.Model.DataFilters.ShotResults;
using TelvaRia.Model.DataFilters.ShotTypes;
using TelvaRia.Model.Services;

namespace TelvaRia.Data.Services;

/// <summary>
/// The choices of the filters whose values are fixed: the members of each filter's enum, in their
/// display order.
/// </summary>
public class SimpleValuesDataProvider : ISimpleValuesDataProvider
{
    public IReadOnlyCollection<EnumEntity<FiltrationAfterPass>> GetAfterPass() => All<FiltrationAfterPass>();

    public IReadOnlyCollection<EnumEntity<FiltrationDerivedFrom>> GetDerivedFrom() => All<FiltrationDerivedFrom>();

    /// <summary>
    /// These values come from PlayDescriptors through PlayTypeValuesDataProvider, so only play
    /// types found there appear, in that order and without an OrderNo sort.
    /// </summary>
    public IReadOnlyCollection<EnumEntity<FiltrationPlayType>> GetMainPlayTypes() =>
        Entities(PlayTypeValuesDataProvider.GetMainPlayTypes());

    public IReadOnlyCollection<EnumEntity<FiltrationDriveDirection>> GetDriveDirections() => All<FiltrationDriveDirection>();

    public IReadOnlyCollection<EnumEntity<FiltrationPostUp>> GetPostUps() => All<FiltrationPostUp>();

    public IReadOnlyCollection<EnumEntity<FiltrationOutOfBoundsType>> GetOutOfBoundsTypes() => All<FiltrationOutOfBoundsType>();

    public IReadOnlyCollection<EnumEntity<FiltrationShotResult>> GetShotResults() => All<FiltrationShotResult>();

    public IReadOnlyCollection<EnumEntity<FiltrationShotDistance>> GetShotDistances() => All<FiltrationShotDistance>();

    public IReadOnlyCollection<EnumEntity<FiltrationShotType>> GetShotTypes() => All<FiltrationShotType>();

    /// <summary>The defense the offense faced: zone, man or press.</summary>
    public IReadOnlyCollection<EnumEntity<FiltrationDefenseHalfCourt>> GetDefenseItems() =>
        Entities(new[] { FiltrationDefenseHalfCourt.Zone, FiltrationDefenseHalfCourt.Man, FiltrationDefenseHalfCourt.Press });

    /// <summary>How the defense doubled the ball: a hard double or a trap.</summary>
    public IReadOnlyCollection<EnumEntity<FiltrationDefenseHalfCourt>> GetDoubleTrapItems() =>
        Entities(new[] { FiltrationDefenseHalfCourt.HardDouble, FiltrationDefenseHalfCourt.Trap });

    /// <summary>
    /// Takes every defined member of the enum, wraps it and sorts by the entity's OrderNo rather
    /// than by the order Enum.GetValues gives.
    /// </summary>
    private static IReadOnlyCollection<EnumEntity<TEnum>> All<TEnum>() where TEnum : struct, Enum =>
        Entities(Enum.GetValues<TEnum>()).OrderBy(e => e.OrderNo).ToArray();

    /// <summary>
    /// Wraps each value as given and keeps its order and any duplicates; only All sorts afterwards.
    /// </summary>
    private static IReadOnlyCollection<EnumEntity<TEnum>> Entities<TEnum>(IEnumerable<TEnum> values) where TEnum : Enum =>
        values.Select(v => new EnumEntity<TEnum>(v)).ToArray();
}
