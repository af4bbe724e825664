using System;

namespace TelvaRia.Model.DataFilters
{
    /// <summary>
    /// Provides an information for particular version of wrapped entity.
    /// </summary>
    public interface IFilterEntity : IEquatable<IFilterEntity>
    {
        string Name { get; }

        bool IsPelberiaData { get; }

        /// <summary>
        /// Refreshes the facet using the given context.
        /// </summary>
        void RefreshFacet(FilterRefreshContext context);
    }
}
