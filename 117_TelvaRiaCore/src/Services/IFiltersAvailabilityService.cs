using System.Collections.Generic;
using TelvaRia.Model.DataFilters;


namespace TelvaRia.Core.Services;

/// <summary>
/// Provides means to update filters availability status (based on team filter enabled status)
/// </summary>
public interface IFiltersAvailabilityService
{
    /// <summary>
    /// Updates single filter availability status
    /// </summary>
    void UpdateFilterAvailability(IDataFilter dataFilter);
    /// <summary>
    ///  Updates filters availability status
    /// </summary>
    /// <param name="dataFilters"></param>
    void UpdateFiltersAvailability(IReadOnlyCollection<IDataFilter> dataFilters);
}
