/*
 * Filter options provider whose operator options exist only in memory, one set per instance.
 */
namespace Pelberia.Controls;

public class RuntimeOnlyFilterOptionsProvider : IFilterOptionsProvider
{
    private readonly FilterOperatorOptions _filterOperatorOptions = new();

    public IFilterOperatorOptions Current => _filterOperatorOptions;
}
