/*
 * Exposes the tag reports state: the composite filter, flags for app state loading and report
 * presence, and the selected report set name. It also exposes signals with no payload for customer
 * tag loading, report refreshing and saving to PDF.
 */
using TelvaRia.Core.ViewModels.Filters;
using Pelberia.Common;

namespace TelvaRia.Core.StateProviders;

public interface ITagReportsStateProvider
{
    IStateMessage<ICompositeFilter> CompositeFilter { get; }
    IStateMessage<bool> AppStateLoadInProgress { get; }
    IStateMessage<bool> HasReports { get; }
    IStateMessage<string> ReportsSetSelected { get; }
    IStateMessage CustomerTagsLoadStarted { get; }
    IStateMessage CustomerTagsLoadFinished { get; }
    IStateMessage RefreshReports { get; }
    IStateMessage ReportsRefreshed { get; }
    IStateMessage SaveToPdf { get; }
}
