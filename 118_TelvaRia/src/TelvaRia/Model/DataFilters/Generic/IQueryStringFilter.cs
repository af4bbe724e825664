/*
 * Filter whose condition is a non-null query string.
 */
using JetBrains.Annotations;

namespace TelvaRia.Model.DataFilters.Generic
{
    public interface IQueryStringFilter : IFilter
    {
        [NotNull]
        string FilterString { get; }
    }
}
