using System.Collections.Generic;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using TelvaRia.Model.DataFilters.Persistance.Tags;

namespace TelvaRia.Model.DataFilters
{
    /// <summary>
    /// Represents tag state contract.
    /// </summary>
    public interface ICustomerTag : IFilter
    {
        /// <summary>
        /// Receives possession ids as a read-only collection of unsigned numbers.
        /// </summary>
        void UpdatePossessions(IReadOnlyCollection<uint> possessions);

        /// <summary>
        /// Writes the tag into the given CustomerTagDataState.
        /// </summary>
        void Save(CustomerTagDataState state);
    }
}
