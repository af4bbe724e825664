/*
 * Exposes a single TagPlaceholder through the read-only Tag property.
 */
namespace TelvaRia.Model.Reporting;

using TelvaRia.Model.DataFilters.Expressions;

public interface ITagFilterState
{
    TagPlaceholder Tag { get; }
}
