/*
 * Gives the play types currently selected in a filter as a read-only collection.
 */
namespace TelvaRia.Model.DataFilters.PlayTypes
{
    using System.Collections.Generic;

    public interface IPlayTypeFilterBase
    {
        IReadOnlyCollection<FiltrationPlayType> GetSelectedPlayTypes();
    }
}
