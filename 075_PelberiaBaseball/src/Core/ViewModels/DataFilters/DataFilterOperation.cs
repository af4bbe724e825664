/*
 * Operations applied to a data filter; None is the enum's default value, 0.
 */
namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

public enum DataFilterOperation
{
    None,
    Expand,
    Apply,
    Cancel,
    Collapse,
}
