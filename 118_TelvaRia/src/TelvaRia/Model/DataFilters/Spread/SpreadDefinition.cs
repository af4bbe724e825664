/*
 * Range definition whose text form is its bounds in parentheses, with ", excluded" appended when
 * excluded.
 */
namespace TelvaRia.Model.DataFilters.Spread;

public class SpreadDefinition : RangeDefinitionBase
{
    public override string ToString()
    {
        string exclusionPostfix = IsExcluded ? ", excluded" : string.Empty;

        return $"({SelectionStart} to {SelectionEnd}){exclusionPostfix}";
    }
}
