using System.Threading.Tasks;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Persistance.Tags;


namespace TelvaRia.Core.Services;

public interface ITagsStateService
{
    /// <summary>
    /// Gets the state for given report expression
    /// </summary>
    ExpressionBaseState GetState(ReportExpression expression);
    /// <summary>
    /// Returns a report expression from serialized state
    /// </summary>
    Task<ReportExpression> RestoreFromState(ExpressionBaseState expressionState);
}
