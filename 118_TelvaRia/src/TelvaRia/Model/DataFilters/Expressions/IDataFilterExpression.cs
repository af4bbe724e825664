namespace TelvaRia.Model.DataFilters.Expressions;

/// <summary>
/// What a filter converter produces from a filter (the string form is DataFilterStringExpression).
/// </summary>
public interface IDataFilterExpression
{
}
