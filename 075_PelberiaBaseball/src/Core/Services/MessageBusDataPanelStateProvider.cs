/*
 * Holds data-panel UI state: two bus channels under the fixed "DataPanel." prefix, plus in-memory
 * tracking of the current report tab and the last tab seen for each report type.
 * SetCurrentReportTabTelemetry feeds both the current values and the per-report memory.
 * ClearCurrentReportTabTelemetry resets only the current values, and TryGetLastReportTabTelemetry
 * reads the memory back.
 */
using System;
using System.Collections.Generic;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Common;
using ReactiveUI;

namespace Pelberia.Baseball.Core.Services
{
    public sealed class MessageBusDataPanelStateProvider : IDataPanelStateProvider
    {
        /// <summary>
        /// Only SetCurrentReportTabTelemetry writes here and nothing removes entries, so a report's
        /// last tab survives ClearCurrentReportTabTelemetry.
        /// </summary>
        private readonly Dictionary<DataPanelReports, (string TabTelemetryName, int TabIndex)> _lastReportTabTelemetry = new();

        public MessageBusDataPanelStateProvider()
            : this(MessageBus.Current)
        {
        }

        public MessageBusDataPanelStateProvider(IMessageBus bus)
        {
            if (bus == null) throw new ArgumentNullException(nameof(bus));
            var contract = "DataPanel.";

            LoadingVideoAssets = new MessageBusStateMessage<bool>(bus, contract + nameof(LoadingVideoAssets));
            SelectedReportType =
                new MessageBusStateMessage<DataPanelReports>(bus, contract + nameof(SelectedReportType));
        }

        public IStateMessage<bool> LoadingVideoAssets { get; }
        public IStateMessage<DataPanelReports> SelectedReportType { get; }

        public string CurrentReportTabTelemetryName { get; private set; }

        public int? CurrentReportTabIndex { get; private set; }

        public void SetCurrentReportTabTelemetry(string tabTelemetryName, int tabIndex)
        {
            CurrentReportTabTelemetryName = tabTelemetryName;
            CurrentReportTabIndex = tabIndex;

            var selectedReportType = SelectedReportType.GetCurrentOrDefault();
            // A tab is remembered only when a non-default report is selected and the name is not
            // blank: Set("Summary", 2) stores ("Summary", 2) under that report, while a later
            // Set(" ", 3) changes the current values but keeps the stored entry.
            if (selectedReportType != default && !string.IsNullOrWhiteSpace(tabTelemetryName))
            {
                _lastReportTabTelemetry[selectedReportType] = (tabTelemetryName, tabIndex);
            }
        }

        public void ClearCurrentReportTabTelemetry()
        {
            CurrentReportTabTelemetryName = null;
            CurrentReportTabIndex = null;
        }

        public bool TryGetLastReportTabTelemetry(DataPanelReports report, out string tabTelemetryName, out int tabIndex)
        {
            if (_lastReportTabTelemetry.TryGetValue(report, out var value))
            {
                tabTelemetryName = value.TabTelemetryName;
                tabIndex = value.TabIndex;
                return true;
            }

            tabTelemetryName = null;
            tabIndex = 0;
            return false;
        }
    }
}
