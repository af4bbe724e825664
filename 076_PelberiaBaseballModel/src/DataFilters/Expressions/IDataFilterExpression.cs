namespace Pelberia.Baseball.Model.DataFilters.Expressions;

/// <summary>
/// An expression a data filter turns into, for the data service to apply.
/// </summary>
public interface IDataFilterExpression
{
}
