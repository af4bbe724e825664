/*
 * Contract for a builder whose result is a nested list of string lists.
 */
namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting;

public interface IReportMultiExpressionBuilder
{
	List<List<string>> BuildExpression();
}
