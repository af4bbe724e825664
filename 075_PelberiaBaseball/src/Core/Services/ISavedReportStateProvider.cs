/*
 * Saved-report state: a message carrying the loaded reports, one for the share-permission view, a
 * settable ordering, and two independent pending-load flags.
 */
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.Services;

public interface ISavedReportStateProvider
{
    IStateMessage<IEnumerable<Report>> LoadReports { get; }
    IStateMessage<bool> CloseShareReportPermissionView { get; }
    SavedReportsOrderingAndTab SavedReportsOrdering { get; set; }
    bool IsMGLoadReportPending { get; set; }
    bool IsMPLoadReportPending { get; set; }
}
