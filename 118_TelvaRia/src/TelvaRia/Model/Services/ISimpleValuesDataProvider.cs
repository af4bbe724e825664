/*
 * Supplies the fixed option lists for filters. Each list is a read-only collection of EnumEntity
 * wrappers around one filtration enum.
 */
namespace TelvaRia.Model.Services;

using System.Collections.Generic;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.PlayTypesDriveDirections;

public interface ISimpleValuesDataProvider
{
    IReadOnlyCollection<EnumEntity<DataFilters.DerivedFromAfterPass.FiltrationAfterPass>> GetAfterPass();

    IReadOnlyCollection<EnumEntity<DataFilters.DerivedFromAfterPass.FiltrationDerivedFrom>> GetDerivedFrom();

    IReadOnlyCollection<EnumEntity<DataFilters.PlayTypes.FiltrationPlayType>> GetMainPlayTypes();

    /// <summary>
    /// Drive directions and post-ups use the PlayTypesDriveDirections enums, which are imported so
    /// they need no namespace prefix.
    /// </summary>
    IReadOnlyCollection<EnumEntity<FiltrationDriveDirection>> GetDriveDirections();

    IReadOnlyCollection<EnumEntity<FiltrationPostUp>> GetPostUps();

    IReadOnlyCollection<EnumEntity<DataFilters.OutOfBounds.FiltrationOutOfBoundsType>> GetOutOfBoundsTypes();

    /// <summary>
    /// Shot results, distances and types wrap the enums whose display names and Order values are
    /// declared above.
    /// </summary>
    IReadOnlyCollection<EnumEntity<DataFilters.ShotResults.FiltrationShotResult>> GetShotResults();

    IReadOnlyCollection<EnumEntity<DataFilters.ShotDistances.FiltrationShotDistance>> GetShotDistances();

    IReadOnlyCollection<EnumEntity<DataFilters.ShotTypes.FiltrationShotType>> GetShotTypes();

    /// <summary>
    /// This and GetDoubleTrapItems both return FiltrationDefenseHalfCourt entities, so the two
    /// lists share one enum type.
    /// </summary>
    IReadOnlyCollection<EnumEntity<DataFilters.DefenseHalfCourt.FiltrationDefenseHalfCourt>> GetDefenseItems();

    IReadOnlyCollection<EnumEntity<DataFilters.DefenseHalfCourt.FiltrationDefenseHalfCourt>> GetDoubleTrapItems();
}
