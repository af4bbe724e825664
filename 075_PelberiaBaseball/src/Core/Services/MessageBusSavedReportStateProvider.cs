/*
 * Provides the saved-report channels and a few values held on the instance. Two bus channels,
 * prefixed "SavedReport.", carry report lists and a view-closing flag. The ordering and the two
 * pending flags are ordinary properties: whoever holds this provider reads and writes them
 * directly, and no message is sent when they change. The companion struct packs the sort column,
 * sort order and optional tab flag.
 */
using ReactiveUI;
using Pelberia.Baseball.Core.ViewModels.Persistence;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Common;
using System;
using System.Collections.Generic;

namespace Pelberia.Baseball.Core.Services
{
    public class MessageBusSavedReportStateProvider : ISavedReportStateProvider
    {
        public MessageBusSavedReportStateProvider() : this(MessageBus.Current) { }

        public MessageBusSavedReportStateProvider(IMessageBus bus)
        {
            if (bus == null)
            {
                throw new ArgumentNullException(nameof(bus));
            }

            // The contract prefix gives names such as "SavedReport.LoadReports".
            var contract = "SavedReport.";

            LoadReports = new MessageBusStateMessage<IEnumerable<Report>>(bus, contract + nameof(LoadReports));
            CloseShareReportPermissionView = new MessageBusStateMessage<bool>(bus, contract + nameof(CloseShareReportPermissionView));
        }

        public IStateMessage<IEnumerable<Report>> LoadReports { get; }
        public IStateMessage<bool> CloseShareReportPermissionView { get; }
        /// <summary>
        /// Because this is a struct, a caller that reads it gets a copy. To change the stored
        /// ordering, the caller must assign a whole new value back to the property.
        /// </summary>
        public SavedReportsOrderingAndTab SavedReportsOrdering { get; set; }
        public bool IsMGLoadReportPending { get; set; }
        public bool IsMPLoadReportPending { get; set; }
    }

    public struct SavedReportsOrderingAndTab
    {
        public SavedReportsColumns OrderByColumn { get; set; }
        public SortOrder SortOrder { get; set; }
        /// <summary>
        /// Nullable bool, so the tab flag has three states: true, false, or not set.
        /// </summary>
        public bool? IsMyReportTab { get; set; }

    }
}
