using System.Collections.Generic;
using TelvaRia.Core.ViewModels.Tags.ExpressionBuilder;
using TelvaRia.Model.DataFilters.Expressions;

namespace TelvaRia.Core.Services.Reporting;

/// <summary>
/// Converts Report expression model to its view model representation
/// </summary>
public interface IExpressionViewModelConverter
{
    /// <summary>
    /// One expression can yield several view models, so the result is a collection.
    /// </summary>
    IReadOnlyCollection<ExpressionViewModelBase> Convert(ReportExpression expression);
}

public interface IExpressionViewModelConverterFactory
{
    /// <summary>
    /// Each call returns a converter.
    /// </summary>
    IExpressionViewModelConverter GetConverter();
}
