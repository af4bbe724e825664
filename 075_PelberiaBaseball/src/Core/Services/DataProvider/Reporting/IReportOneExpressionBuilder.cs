/*
 * Contract for a builder whose result is one flat list of strings.
 */
namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting;

public interface IReportOneExpressionBuilder
{
	List<string> BuildExpression();
}
