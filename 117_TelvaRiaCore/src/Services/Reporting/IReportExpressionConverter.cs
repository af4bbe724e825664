/*
 * Turns a collection of expression view models into one report expression, either without an
 * explicit operator or joined by a given LogicalOperator.
 */
using System.Collections.Generic;
using TelvaRia.Core.ViewModels.Tags.ExpressionBuilder;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Expressions;

namespace TelvaRia.Core.Services.Reporting;

public interface IReportExpressionConverter
{
    ReportExpression ConvertToReportExpression(
        IReadOnlyCollection<ExpressionViewModelBase> expressionsViewModels);

    ReportExpression ConvertToReportExpression(
        IReadOnlyCollection<ExpressionViewModelBase> expressionsViewModels,
        LogicalOperator op);
}
