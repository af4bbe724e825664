/*
 * Shows a performance report for the active content space as a list window with overview, content
 * and environment sections, and warns the user when content changes make it worse. Loading a
 * space, adding a viewer or destroying a viewer asks the SpaceReportManager singleton for a new
 * SpaceReport, which is stored in _currentSpaceReport. Only a newly added viewer can raise a
 * warning popup, and only when the overall issue level rises. The window rebuilds its rows from
 * the stored report once any report generation in progress has finished. Each LateUpdate measures
 * frame rate and writes it into the overview's FPS row, then re-runs the performance evaluation so
 * that row reflects live FPS.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.CVI;
using SynergyXR.ContentProcessingModule.Analyzer;
using SynergyXR.ContentProcessingModule.ContentMetadata;
using SynergyXR.ContentProcessingModule.Util;
using SynergyXR.ContentProcessingModule.Validation;
using Pelberia.Common.ContentSystem;
using Pelberia.Common.Procedures;
using Pelberia.Common.Setup;
using Synergy.Modules.PopupSystem;
using Synergy.SynergyAppState;
using Synergy.StateManager;
using UnityEngine;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.Viewers;
using BelvoTo.Utilities;

namespace Pelberia.Common.PerformanceReport
{
    public class SpaceReportWindow : AbstractListWindow
    {
        /// <summary>
        /// Prefab for the header rows placed between groups of entries; AddHeader expects it to
        /// carry a SpaceReportHeaderView.
        /// </summary>
        [SerializeField] private GameObject _headerPrefab;
        [SerializeField] private Sprite _overviewSectionSprite;
        [SerializeField] private Sprite _contentSectionSprite;
        [SerializeField] private Sprite _environmentSectionSprite;
        [SerializeField] private Sprite _contentProcedureSprite;
        [SerializeField] private Sprite _contentModelSprite;
        [SerializeField] private Sprite _contentImageSprite;
        [SerializeField] private Sprite _contentVideoSprite;
        [SerializeField] private Sprite _contentDocumentSprite;

        private SpaceReport _currentSpaceReport;
        private ContentSpaceManager _contentSpaceManager;
        private ContentSpace _activeContentSpace;
        private SynergyPopup _generatingReportPopup;
        private SynergyPopup _reportIssuesPopup;
        /// <summary>
        /// Kept so UpdateFps can refresh the evaluation row after changing FPS issues, without
        /// rebuilding the list.
        /// </summary>
        private SpaceReportEntryView _performanceEvaluationEntryView;
        /// <summary>
        /// Null whenever no list has been built for the current report; UpdateFps skips its row
        /// update while it is null.
        /// </summary>
        private SpaceReportEntryView _fpsEntryView;

        /// <summary>
        /// Measures frames per second over windows of at least one second, starting from the time
        /// the counter is created.
        /// </summary>
        class FPSCounter
        {
            /// <summary>
            /// Stays -1 until the first full window has passed, which HasFps and GetFpsString treat
            /// as "no measurement yet".
            /// </summary>
            public int CurrentFps { get; private set; } = -1;

            /// <summary>
            /// Newest sample first, holding at most HistoryLength samples.
            /// </summary>
            public List<int> FpsHistory { get; private set; } = new List<int>();

            private const int HistoryLength = 3;
            private float _lastFpsTime = Time.time;
            private int _fpsCounter;

            /// <summary>
            /// Must be called once per frame, because the frame count is the number of calls.
            /// Example: 59 calls over 1.02 s give ceil(57.84) = 58 fps, which goes to the front of
            /// the history, and the oldest sample beyond three is dropped.
            /// </summary>
            public void Update()
            {
                _fpsCounter++;

                float deltaTime = Time.time - _lastFpsTime;
                // Until a second has passed the frame keeps counting and no sample is taken.
                if (deltaTime < 1)
                {
                    return;
                }

                CurrentFps = (int)System.Math.Ceiling(_fpsCounter / deltaTime);
                FpsHistory.Insert(0, CurrentFps);
                FpsHistory = FpsHistory.Take(HistoryLength).ToList();

                _fpsCounter = 0;
                _lastFpsTime = Time.time;
            }

            public bool HasFps()
            {
                return CurrentFps != -1;
            }

            public string GetFpsString()
            {
                if (CurrentFps == -1)
                {
                    return "N/A";
                }

                // "N0" gives a whole number with the culture's group separators.
                return CurrentFps.ToString("N0");
            }
        }

        private FPSCounter _fpsCounter;
        private PlatformState _platformState;

        /// <summary>
        /// _platformState is only assigned once the awaited singleton is available, so it stays
        /// null until then.
        /// </summary>
        protected override async void Awake()
        {
            base.Awake();

            _platformState = await SynergyStateManager.GetSingletonAsync<PlatformState>(this);
        }

        /// <summary>
        /// Subscribes to the loader's completion instead of activation, so reports are generated
        /// only once the space content has loaded.
        /// </summary>
        public override void Initialize(CommonSetupScript referenceManager)
        {
            base.Initialize(referenceManager);

            _contentSpaceManager = referenceManager.ContentSpaceManager;

            CommonSetupScript.StaticReference.ContentSystemLoaderBase.OnLoadingProcessComplete +=
                ContentSpaceActivated;
            _contentSpaceManager.OnContentSpaceDeactivatedEvent += ContentSpaceDeactivated;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // A fresh counter restarts measurement each time the window is enabled, so time spent
            // disabled does not lower the first sample.
            _fpsCounter = new FPSCounter();
        }

        private void OnDisable()
        {
            _fpsCounter = null;
        }

        private void LateUpdate()
        {
            UpdateFps();
        }

        /// <summary>
        /// Unsubscribing before subscribing keeps a single handler when the same space signals
        /// completion more than once. Clearing _fpsEntryView stops FPS updates from writing into
        /// rows built for an earlier report.
        /// </summary>
        private void ContentSpaceActivated()
        {
            _activeContentSpace = _contentSpaceManager.ActiveContentSpace;

            _activeContentSpace.OnContentViewerAdded -= NewViewerAdded;
            _activeContentSpace.OnContentViewerAdded += NewViewerAdded;
            _activeContentSpace.OnContentViewerDestroyed -= ContentViewerDestroyed;
            _activeContentSpace.OnContentViewerDestroyed += ContentViewerDestroyed;

            _fpsEntryView = null;

            GenerateReportAndTriggerNotifications(triggerNotifications: false);
        }

        /// <summary>
        /// Drops every reference tied to the old space and closes any "Generating report" spinner,
        /// so nothing shows or updates stale data.
        /// </summary>
        private void ContentSpaceDeactivated()
        {
            if (_activeContentSpace != null)
            {
                _activeContentSpace.OnContentViewerAdded -= NewViewerAdded;
                _activeContentSpace.OnContentViewerDestroyed -= ContentViewerDestroyed;
            }

            _activeContentSpace = null;
            _currentSpaceReport = null;
            _generatingReportPopup?.ClosePopup();
            _generatingReportPopup = null;
            _reportIssuesPopup = null;
            _fpsEntryView = null;
        }

        /// <summary>
        /// The only path that passes triggerNotifications as true, so only added content can pop up
        /// a warning.
        /// </summary>
        private void NewViewerAdded(IContentViewer viewer, ViewerCategory viewerCategory)
        {
            GenerateReportAndTriggerNotifications(triggerNotifications: true);
        }

        private void ContentViewerDestroyed(IContentViewer viewer)
        {
            // Skips regeneration while the application is shutting down and viewers are being torn
            // down.
            if (PlatformState.IsQuitting)
            {
                return;
            }

            GenerateReportAndTriggerNotifications(triggerNotifications: false);
        }

        /// <summary>
        /// Called without awaiting from the event handlers, so several runs can overlap. In
        /// procedure edit mode no report is made; the procedure state may not exist, and then the
        /// null-conditional check treats it as not editing. A null report from the manager leaves
        /// the previous report in place. The window is only rebuilt when its GameObject is active.
        /// </summary>
        private async Task GenerateReportAndTriggerNotifications(bool triggerNotifications)
        {
            if (_activeContentSpace == null)
            {
                return;
            }

            ProcedureManagerState procedureManagerState = SynergyStateManager.GetSingleton<ProcedureManagerState>(expectedToExist: false);
            if (procedureManagerState?.ProcedureMode?.Value == ProcedureManagerState.Mode.Edit)
            {
                return;
            }

            var spaceReport = await MonoSingleton<SpaceReportManager>.Instance.GenerateReport(_activeContentSpace);
            if (spaceReport == null)
            {
                return;
            }

            (int oldIssueLevel, int newIssueLevel) = GetOverallIssueLevels(spaceReport, _currentSpaceReport);
            _currentSpaceReport = spaceReport;

            if (newIssueLevel > oldIssueLevel && triggerNotifications)
            {
                ShowPerformanceWarningPopup(newIssueLevel);
            }

            if (gameObject.activeSelf)
            {
                ShowWindow();
            }
        }

        /// <summary>
        /// Defers the base window display until report generation is idle. It is skipped entirely
        /// when no space or report exists, which the section builders rely on, since they read
        /// _currentSpaceReport without null checks.
        /// </summary>
        public override void ShowWindow()
        {
            WaitForReportGeneration(() =>
            {
                if (_activeContentSpace != null && _currentSpaceReport != null)
                {
                    base.ShowWindow();
                }
            });
        }

        /// <summary>
        /// Polls every 25 ms while the manager is busy, creating the progress spinner only on the
        /// first poll that finds it busy. If generation is already idle, the callback runs at once
        /// and no spinner is shown.
        /// </summary>
        private async Task WaitForReportGeneration(System.Action callback)
        {
            while (MonoSingleton<SpaceReportManager>.Instance.IsGeneratingReport)
            {
                if (_generatingReportPopup == null)
                {
                    _generatingReportPopup = MonoSingleton<PopupManager>.Instance.CallProgressSpinner("Generating report");
                }

                await Task.Delay(25);
            }

            _generatingReportPopup?.ClosePopup();
            _generatingReportPopup = null;

            callback?.Invoke();
        }

        /// <summary>
        /// Clears previous sections first so rebuilding never duplicates rows; sections appear in
        /// the order overview, content, environment.
        /// </summary>
        protected override void PopulateList()
        {
            ClearList();
            AddOverviewSection();
            AddContentSection();
            AddEnvironmentSection();
        }

        /// <summary>
        /// Holds only the section roots created here; destroying them in ClearList also removes the
        /// header and entry rows parented beneath them.
        /// </summary>
        private readonly List<GameObject> _sectionGameObjects = new List<GameObject>();

        protected override void ClearList()
        {
            foreach (GameObject go in _sectionGameObjects)
            {
                Destroy(go);
            }

            _sectionGameObjects.Clear();
        }

        private void AddOverviewSection()
        {
            var section = AddSection("Report overview", _overviewSectionSprite);
            _sectionGameObjects.Add(section.gameObject);

            _performanceEvaluationEntryView = AddEntry(section, _currentSpaceReport.Summary.PerformanceEvaluationEntry);
            AddEntry(section, _currentSpaceReport.Summary.MemoryUsageEntry);
            AddEntry(section, _currentSpaceReport.Summary.DownloadSizeEntry);
            _fpsEntryView = AddEntry(section, _currentSpaceReport.Summary.FpsEntry);
            AddEntry(section, _currentSpaceReport.Summary.DrawcallsEntry);
            AddEntry(section, _currentSpaceReport.Summary.TrisEntry);
        }

        private void AddContentSection()
        {
            // Limits come from the loaded validation constants through null-conditionals, so a
            // missing limit is passed on as null.
            var validationConstants = ContentReportUtil.GetLoadedValidationConstants();

            var section = AddSection("Content report", _contentSectionSprite);
            _sectionGameObjects.Add(section.gameObject);

            // Add total content info.
            AddHeader(section, "Total content");

            // A scratch ContentReport used only to build entries for the space's content totals;
            // it is not stored in the space report.
            var totalContentReports = new ContentReport();
            AddMemoryUsageEntryToReport(totalContentReports, SpaceAnalyzer.GetContentMemoryUsage(_currentSpaceReport), validationConstants.SpaceValidation?.DefaultLimits?.MemoryEstimateMb);
            AddDownloadSizeEntryToReport(totalContentReports, SpaceAnalyzer.GetContentDownloadSize(_currentSpaceReport), validationConstants.SpaceValidation?.DefaultLimits?.DownloadSizeMb);
            AddDrawcallsEntryToReport(totalContentReports, SpaceAnalyzer.GetContentDrawcalls(_currentSpaceReport), validationConstants.SpaceValidation?.DefaultLimits?.DrawcallCnt);
            AddTrisEntryToReport(totalContentReports, SpaceAnalyzer.GetContentTris(_currentSpaceReport), validationConstants.SpaceValidation?.DefaultLimits?.TriangleCnt);

            foreach (var entry in totalContentReports.Entries)
            {
                AddEntry(section, entry);
            }

            AddContentSection(section, "Procedures", _contentProcedureSprite, _currentSpaceReport.ProcedureReports.Cast<ContentReport>().ToList());
            AddContentSection(section, "Models", _contentModelSprite, _currentSpaceReport.ModelReports.Cast<ContentReport>().ToList());
            AddContentSection(section, "Images", _contentImageSprite, _currentSpaceReport.ImageReports.Cast<ContentReport>().ToList());
            AddContentSection(section, "Videos", _contentVideoSprite, _currentSpaceReport.VideoReports.Cast<ContentReport>().ToList());
            AddContentSection(section, "Documents", _contentDocumentSprite, _currentSpaceReport.DocumentReports.Cast<ContentReport>().ToList());
        }

        /// <summary>
        /// Categories with no reports get no header at all. Each content item becomes a parent row
        /// showing its name and formatted memory usage, with its own filtered entries nested as
        /// children.
        /// </summary>
        private void AddContentSection(SectionListEntry section, string title, Sprite icon, List<ContentReport> contentReports)
        {
            if (contentReports.Count == 0)
            {
                return;
            }

            AddHeader(section, title, icon);

            foreach (var contentReport in contentReports)
            {
                var childSpaceReportEntryViewed = AddEntry(section, new ReportEntry
                {
                    Description = contentReport.Metadata.ContentName,
                    FormattedValue = FormatUtil.GetFormattedSizeBytes(contentReport.Metadata.MemoryUsage)
                });

                foreach (var reportEntry in contentReport.Entries)
                {
                    if (ShouldShowEntry(contentReport.Metadata, reportEntry))
                    {
                        childSpaceReportEntryViewed.AddChild(reportEntry);
                    }
                }
            }
        }

        /// <summary>
        /// Metadata Version -1 marks content whose details are missing; for it, only the entries
        /// whose Description is exactly "Memory usage" or "Download size" are shown, so renaming
        /// those descriptions would hide them. Other entries with no formatted value appear only
        /// when they carry at least one issue.
        /// </summary>
        private bool ShouldShowEntry(Metadata metadata, ReportEntry entry)
        {
            if (metadata.Version == -1)
            {
                var show = entry.Description switch
                {
                    "Memory usage" => true,
                    "Download size" => true,
                    _ => false
                };

                return show;
            }

            if (entry.FormattedValue == null)
            {
                return entry.Issues.Any();
            }

            return true;
        }

        private void AddEnvironmentSection()
        {
            var section = AddSection("Environment report", _environmentSectionSprite);
            _sectionGameObjects.Add(section.gameObject);

            // A space without environment metadata gets a single placeholder row instead of a
            // header and entries.
            if (_currentSpaceReport.EnvironmentReport?.Metadata == null)
            {
                AddEntry(section, new ReportEntry { Description = "No environment in space." });
                return;
            }

            AddHeader(section, _currentSpaceReport.EnvironmentReport.Metadata.ContentName);

            foreach (var reportEntry in _currentSpaceReport.EnvironmentReport.Entries)
            {
                if (ShouldShowEntry(_currentSpaceReport.EnvironmentReport.Metadata, reportEntry))
                {
                    AddEntry(section, reportEntry);
                }
            }
        }

        private void AddHeader(SectionListEntry section, string title, Sprite icon = null)
        {
            section.AddChild(_headerPrefab).GetComponent<SpaceReportHeaderView>().Setup(title, icon);
        }

        private SpaceReportEntryView AddEntry(SectionListEntry section, ReportEntry entry)
        {
            var entryView = section.AddChild(ListEntryPrefab).GetComponent<SpaceReportEntryView>();
            entryView.Setup(entry, false);

            return entryView;
        }

        /// <summary>
        /// Bytes are converted to whole megabytes by integer division before comparing with the
        /// megabyte thresholds. Example: 1,572,864 bytes gives 1 MB, so 1.5 MB counts as 1.
        /// </summary>
        private void AddMemoryUsageEntryToReport(ContentReport report, long memoryUsage, WarningErrorValues<int?> thresholds)
        {
            int memoryUsageMb = (int)(memoryUsage / 1024 / 1024);

            var entry = report.AddEntry("Memory usage", FormatUtil.GetFormattedSizeBytes(memoryUsage) ?? "");
            entry.AddIssue(memoryUsageMb, thresholds, ContentReport.CompareFunc.GTOEQ_Critical,
                "Large memory usage. No more than {1} recommended.", null, ContentReport.ReportStringFormat.Megabytes);
        }

        private void AddDownloadSizeEntryToReport(ContentReport report, long downloadSize, WarningErrorValues<int?> thresholds)
        {
            // Same truncating conversion as memory usage; a space just under a limit in megabytes
            // is not flagged.
            int downloadSizeMb = (int)(downloadSize / 1024 / 1024);

            var entry = report.AddEntry("Download size", FormatUtil.GetFormattedSizeBytes(downloadSize) ?? "");
            entry.AddIssue(downloadSizeMb, thresholds, ContentReport.CompareFunc.GTOEQ_Critical,
                "Large download size. This will affect first time load.");
        }

        private void AddDrawcallsEntryToReport(ContentReport report, int drawcalls, WarningErrorValues<int?> thresholds)
        {
            var entry = report.AddEntry("Drawcalls", $"{drawcalls:N0}");
            entry.AddIssue(drawcalls, thresholds, ContentReport.CompareFunc.GTOEQ_Critical,
                "High number of drawcalls. This will affect performance. No more than {1} drawcalls recommended.");

            // Models with Version -1 add nothing reliable to the totals, so the entry gets a
            // warning that the count may be low.
            if (_currentSpaceReport.ModelReports.Any(modelReport => modelReport.Metadata.Version == -1))
            {
                entry.AddIssue(IssueSeverity.Warning, "Some content has missing drawcalls information.");
            }
        }

        private void AddTrisEntryToReport(ContentReport report, int trisCount, WarningErrorValues<int?> thresholds)
        {
            var entry = report.AddEntry("Tris", $"{trisCount:N0}");
            entry.AddIssue(trisCount, thresholds, ContentReport.CompareFunc.GTOEQ_Critical,
                "Large number of triangles. This will affect performance. No more than {1} triangles recommended.");

            // Same Version -1 check as the drawcall entry, for triangle totals.
            if (_currentSpaceReport.ModelReports.Any(modelReport => modelReport.Metadata.Version == -1))
            {
                entry.AddIssue(IssueSeverity.Warning, "Some content has missing triangles information.");
            }
        }

        /// <summary>
        /// Takes the FPS string before updating so the row is rewritten only when the displayed
        /// value changes. Issues are rebuilt from scratch each time to avoid piling up duplicates.
        /// The maximum of the last three samples is compared with LTOEQ_Critical, so an issue needs
        /// every recent sample to be low. Example: history [45, 18, 30] checks 45. On iOS a fixed
        /// warning limit of 20 with no critical limit replaces the configured FPS limits.
        /// </summary>
        private void UpdateFps()
        {
            // Captures the report once so the evaluation below runs on the same report whose rows
            // were being updated.
            var spaceReport = _currentSpaceReport;
            string lastFpsString = _fpsCounter?.GetFpsString();

            if (_fpsCounter == null)
            {
                _fpsCounter = new FPSCounter();
            }

            _fpsCounter.Update();
            string currentFpsString = _fpsCounter.GetFpsString();

            if (currentFpsString == lastFpsString || _fpsEntryView == null)
            {
                return;
            }

            ValidationConstants validationConstants = ContentReportUtil.GetLoadedValidationConstants();

            _fpsEntryView.Entry.FormattedValue = currentFpsString;
            _fpsEntryView.Entry.Issues.Clear();

            if (_fpsCounter.HasFps())
            {
                _fpsEntryView.Entry.AddIssue(_fpsCounter.FpsHistory.Max(),
                    !_platformState.IsIOS ? validationConstants?.SpaceValidation?.DefaultLimits?.Fps : new WarningErrorValues<int?>(20, null),
                    ContentReport.CompareFunc.LTOEQ_Critical,
                    "FPS below recommended value ({1}). This is impacting overall performance.");
            }

            SpaceAnalyzer.UpdatePerformanceEvaluation(spaceReport);
            _fpsEntryView.RefreshValues();
            _performanceEvaluationEntryView.RefreshValues();
        }

        /// <summary>
        /// Counts only the memory, download, drawcall and triangle issues of the summary, leaving
        /// out FPS and issues flagged as missing information, so frame-rate swings or missing data
        /// never raise a popup. Level 2 means any critical issue, 1 means only warnings, 0 means
        /// none. Example: old report with one warning (1) and new report with a critical issue (2)
        /// counts as a rise.
        /// </summary>
        private (int oldIssueLevel, int newIssueLevel) GetOverallIssueLevels(SpaceReport newSpaceReport, SpaceReport oldSpaceReport)
        {
            List<Issue> GetRelevantIssues(SpaceReport report)
            {
                return new List<Issue>()
                    .Concat(report.Summary.MemoryUsageEntry.Issues)
                    .Concat(report.Summary.DownloadSizeEntry.Issues)
                    .Concat(report.Summary.DrawcallsEntry.Issues)
                    .Concat(report.Summary.TrisEntry.Issues)
                    .Where(issue => !report.Summary.MissingInfoIssues.Contains(issue)).ToList();
            }

            if (newSpaceReport == null || oldSpaceReport == null)
            {
                return (0, 0);
            }

            var oldIssues = GetRelevantIssues(oldSpaceReport);
            var oldWarningIssues = oldIssues.Where(issue => issue.Severity == IssueSeverity.Warning).ToList();
            var oldErrorIssues = oldIssues.Where(issue => issue.Severity == IssueSeverity.Critical).ToList();

            var newIssues = GetRelevantIssues(newSpaceReport);
            var newWarningIssues = newIssues.Where(issue => issue.Severity == IssueSeverity.Warning).ToList();
            var newErrorIssues = newIssues.Where(issue => issue.Severity == IssueSeverity.Critical).ToList();

            int oldIssueLevel = oldErrorIssues.Any() ? 2 : oldWarningIssues.Any() ? 1 : 0;
            int newIssueLevel = newErrorIssues.Any() ? 2 : newWarningIssues.Any() ? 1 : 0;

            return (oldIssueLevel, newIssueLevel);
        }

        /// <summary>
        /// Closes any earlier warning so only one is visible at a time. When the window itself is
        /// hidden, a "Show report" button is added that invokes the wrist menu's space-report
        /// event. Level 1 gets the milder header; any other level gets "Poor space performance".
        /// </summary>
        private void ShowPerformanceWarningPopup(int issueLevel)
        {
            _reportIssuesPopup?.ClosePopup();

            var buttons = !gameObject.activeSelf ? new List<PopupButton>
            {
                new PopupButton("Ok", null),
                new PopupButton("Show report", CommonSetupScript.StaticReference.WristMenu.FunctionsOnSpaceReportEvent, StylableButton.ColorTheme.White)
            } : new List<PopupButton>
            {
                new PopupButton("Ok", null)
            };

            var popupSettings = new RequestPopupSettings
            {
                Header = issueLevel == 1 ? "Space performance degradation" : "Poor space performance",
                Message = "Users may not have the intended experience, in particular on VR headsets. Please inspect report for further details.",
                MessageType = PopupManager.MessageType.Warning,
                Buttons = buttons
            };

            _reportIssuesPopup = MonoSingleton<PopupManager>.Instance.CallRequestPopup(popupSettings);
            // Clears the reference when the user closes the popup, so the next warning does not
            // try to close a popup that is already gone.
            _reportIssuesPopup.OnPopupClose += popup => { _reportIssuesPopup = null; };
        }
    }
}
