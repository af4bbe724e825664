/*
 * Uses the base sorting strategy's behavior unchanged, adding nothing.
 */
namespace TelvaRia.Core.ViewModels.ReportGrid;

public class DefaultReportRowsSortingStrategy : ReportRowsSortingStrategyBase
{
}
