/*
 * Declares how a report row and stat name become a tag report line link command parameter.
 */
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Core.ViewModels.ReportGrid;

namespace TelvaRia.App.Converters;

public interface ITagLinkCommandParameterConverter
{
    TagReportLineLinkCommandParameter Convert(IReportRow row, string statName);
}
