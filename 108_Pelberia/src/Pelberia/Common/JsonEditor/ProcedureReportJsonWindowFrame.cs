/*
 * Rebuilds a procedure performance report whenever the procedure manager's metadata changes. Once
 * the ProcedureManagerState singleton exists, the frame subscribes to its ProcedureMetadata. Null
 * metadata clears the report tab's warning and error flags. Otherwise an analysis report is built
 * from the metadata and the validation constants and turned into a view, which sets the tab flags
 * and is pushed into this frame's existing tracker. The update is not awaited, and it forces a
 * window refresh only while this frame is active.
 */
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Common.Procedures;
using Synergy.StateManager;
using SynergyXR.ContentProcessingModule.Analyzer;
using SynergyXR.ContentProcessingModule.ContentMetadata;

using Pelberia.Common.PerformanceReport;
using UnityEngine;

namespace Pelberia.Common.JsonEditor
{

    public class ProcedureReportJsonWindowFrame : JsonWindowFrame
    {
        private ProcedureManagerState _managerState;

        protected override void Awake()
        {
            base.Awake();
            
            // TrySubscribe runs once the singleton is available, so _managerState is not read
            // before that.
            SynergyStateManager.WaitForSingleton<ProcedureManagerState>(this, TrySubscribe);
        }

        private void OnDestroy()
        {
            // Removes every subscription registered for this frame, including the metadata
            // subscription.
            SynergyStateManager.ClearAllSubscriptions(this);
        }

        private void TrySubscribe()
        {
            _managerState = SynergyStateManager.GetSingleton<ProcedureManagerState>();
            SynergyStateManager.Subscribe(this, OnMetadataChanged,
                _managerState.ProcedureMetadata);
        }
        
        private void OnMetadataChanged()
        {

            var metadata = _managerState?.ProcedureMetadata?.Value;
            if (metadata == null)
            {
                Window?.Editor?.Dock?.SetReportTabState(false, false);
                return;
            }

            // This call is not awaited; exceptions thrown in CreateAndUpdateReport are logged by
            // the continuation.
            CreateAndUpdateReport().ContinueWith(t => Debug.LogException(t.Exception),
                TaskContinuationOptions.OnlyOnFaulted);
        }

        
        private async Task CreateAndUpdateReport()
        {
            // While content metadata is not Ready, nothing is built and the tab state is left as
            // it was.
            if (_managerState.ProcedureContentMetadataState != ProcedureManagerState.EProcedureContentMetadataState.Ready)
                return;
            
            var meta = _managerState.ProcedureMetadata.Value;
            if (meta == null)
                return;

            var constants = await ContentReportUtil.GetValidationConstants();

            var report = ProcedureAnalyzer.CreateReport(meta, constants);
            if (report == null)
                return;

            var view = ProcedurePerformanceReportView.CreateFromReport(report, constants);
            if (view == null)
                return;

            UpdateNotificationIcon(view);

            // Without a root tracker the tab icon is still updated, but the frame content is not.
            if (Tracker == null)
                return;

            Tracker.UpdateWithNewData(view, true);

            if (Window.ActiveFrame == this)
            {
                Window.ForceRefresh();
            }
        }

        /// <summary>
        /// The error and warning flags are each true if any issue in any overview entry has that
        /// severity.
        /// </summary>
        private void UpdateNotificationIcon(ProcedurePerformanceReportView report)
        {
            var overviewEntries = report.Overview.GetEntries();
            
            bool hasErrors = overviewEntries.Any(entry =>
                entry.Issues.Any(issue => issue.Severity == IssueSeverity.Error));

            bool hasWarnings = overviewEntries.Any(entry =>
                entry.Issues.Any(issue => issue.Severity == IssueSeverity.Warning));

            Window.Editor.Dock.SetReportTabState(hasWarnings, hasErrors);
        }
    }
}
