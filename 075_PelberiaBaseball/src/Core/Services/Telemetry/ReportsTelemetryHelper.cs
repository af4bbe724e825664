/*
 * Turns data panel report and tab selections into telemetry names and drives report and tab view
 * events. A fixed table lists the inner tab names, by tab index, for each report that has tabs;
 * reports missing from the table count as tab-less. Report names come from GetReportName passed
 * through ToHungarianNotation. They are joined to a tab name with "." for action contexts and with
 * "/" for video view details. The tracking methods read and store the current tab on an
 * IDataPanelStateProvider, mark report and tab view starts, and send reportChanged and tabChanged
 * actions with view durations when telemetry is enabled.
 */
using System.Collections.Generic;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.DataPanel.BasicStats;
using Pelberia.Baseball.Core.Services.Telemetry;

namespace Pelberia.Baseball.Core.Services.Telemetry;

public static class ReportsTelemetryHelper
{
    /// <summary>
    /// The position in each array is the tab index, and entry 0 is the default tab. For example,
    /// Pitch index 2 maps to "Swing". Reordering an array changes which name an index reports.
    /// </summary>
    private static readonly Dictionary<DataPanelReports, string[]> TabNamesByIndex = new()
    {
        [DataPanelReports.PickoffAttempt] = ["AllCounts", "GroupedCounts"],
        [DataPanelReports.PitchSummary] = ["GroupedCounts", "AllCounts"],
        [DataPanelReports.BallInPlay] = ["Overall", "BIPSafe", "BIPOut"],
        [DataPanelReports.Pitch] = ["Overall", "Take", "Swing", "Contact", "GroundBall", "LDAndFB", "FLAndPU", "BUAndOT"],
        [DataPanelReports.Baserunning] = ["Overall", "PitherAndHitter", "HittersCountAndEven", "TwoDigitalStrikes"],
        [DataPanelReports.Fielding] = ["Overall", "GroundBall", "LineDrive", "FlyBall", "Flare", "PopUp", "Bunt", "Other"],
        [DataPanelReports.HittingApproach] = ["Overall", "GroundBall", "LineDrive", "FlyBall", "Flare", "PopUp", "Bunt", "Other"],
        [DataPanelReports.Throwing] = ["Overall", "BIPSafe", "BIPOut", "BIPThrowingError"],
        [DataPanelReports.BuntAttempts] = ["Overall", "SacrificeBunt", "SqueezeBunt", "HitBunt", "DragPushBunt"]
    };

    public static string FormatReportTelemetryName(DataPanelReports report)
    {
        // Built from GetReportName rather than the enum member name, so the result follows that
        // name.
        return Pelberia.Infrastructure.Telemetry.TelemetryNaming.ToHungarianNotation(report.GetReportName());
    }

    public static string FormatReportTabContext(DataPanelReports report, string tabTelemetryName)
    {
        var reportName = FormatReportTelemetryName(report);
        // A blank or whitespace tab name gives the bare report name, with no trailing dot.
        if (string.IsNullOrWhiteSpace(tabTelemetryName))
        {
            return reportName;
        }

        return reportName + "." + tabTelemetryName;
    }

    /// <summary>
    /// Returns null rather than "Reports" when there is no provider or no report. It uses the
    /// provider's current tab name as stored and does not fall back to the default tab, unlike
    /// ResolveReportsActionContext.
    /// </summary>
    public static string BuildPlayActionContext(IDataPanelStateProvider stateProvider)
    {
        if (stateProvider is null)
        {
            return null;
        }

        var report = stateProvider.SelectedReportType.GetCurrentOrDefault();
        if (report == DataPanelReports.None)
        {
            return null;
        }

        return FormatReportTabContext(report, stateProvider.CurrentReportTabTelemetryName);
    }

    /// <summary>
    /// Same as FormatReportTabContext but joined with "/", giving for example a report name
    /// followed by "/Swing".
    /// </summary>
    public static string FormatVideoViewDetails(DataPanelReports report, string tabTelemetryName)
    {
        var reportName = FormatReportTelemetryName(report);
        if (string.IsNullOrWhiteSpace(tabTelemetryName))
        {
            return reportName;
        }

        return reportName + "/" + tabTelemetryName;
    }

    /// <summary>Sets main tab context to Reports with the report name as view details.</summary>
    public static void ApplyReportsViewContext(DataPanelReports report)
    {
        // None is ignored, so the main tab context stays as it was when no report is selected.
        if (report == DataPanelReports.None)
        {
            return;
        }

        TelemetryViewContextHelper.ApplyMainTabContext("Reports", FormatReportTelemetryName(report));
    }

    /// <summary>Resolves the Reports action context: Hungarian report name, or Report.tab when the report has inner tabs.</summary>
    public static string ResolveReportsActionContext(IDataPanelStateProvider stateProvider)
    {
        // Without a provider or a selected report, the action context is the plain area name
        // "Reports".
        if (stateProvider is null)
        {
            return "Reports";
        }

        var report = stateProvider.SelectedReportType.GetCurrentOrDefault();
        if (report == DataPanelReports.None)
        {
            return "Reports";
        }

        // Reports in the tab table always get a tab part. When no tab was stored for that report,
        // the first tab name is used.
        if (HasInnerTabs(report))
        {
            var tabName = GetActiveReportTabTelemetryName(stateProvider, report);
            return FormatReportTabContext(report, tabName);
        }

        // Reports outside the table give the bare report name, even if a tab name was stored.
        return FormatReportTelemetryName(report);
    }

    public static bool HasInnerTabs(DataPanelReports report)
    {
        // Membership in TabNamesByIndex is the only test used.
        return TabNamesByIndex.ContainsKey(report);
    }

    public static string GetActiveReportTabTelemetryName(IDataPanelStateProvider stateProvider, DataPanelReports report)
    {
        // A stored name that is blank counts as missing. The default first-tab name is returned
        // instead, which is null for reports not in the table.
        if (stateProvider is not null && stateProvider.TryGetLastReportTabTelemetry(report, out var tabName, out _))
        {
            if (!string.IsNullOrWhiteSpace(tabName))
            {
                return tabName;
            }
        }

        return GetDefaultTabTelemetryName(report);
    }

    public static int GetActiveReportTabIndex(IDataPanelStateProvider stateProvider, DataPanelReports report)
    {
        // Falls back to 0, the first tab, when there is no provider or nothing stored for the
        // report. A stored index is returned without checking it against the table.
        if (stateProvider is not null && stateProvider.TryGetLastReportTabTelemetry(report, out _, out var tabIndex))
        {
            return tabIndex;
        }

        return 0;
    }

    public static string GetDefaultTabTelemetryName(DataPanelReports report)
    {
        return MapTabHeaderByIndex(report, 0);
    }

    public static string MapTabHeaderToTelemetryName(DataPanelReports report, string tabHeader, int tabIndex)
    {
        // The header wins whenever ToHungarianNotation gives a non-blank name. The index table is
        // used only for blank headers or blank results.
        if (!string.IsNullOrWhiteSpace(tabHeader))
        {
            var hungarian = Pelberia.Infrastructure.Telemetry.TelemetryNaming.ToHungarianNotation(tabHeader);
            if (!string.IsNullOrWhiteSpace(hungarian))
            {
                return hungarian;
            }
        }

        return MapTabHeaderByIndex(report, tabIndex);
    }

    public static string MapTabHeaderByIndex(DataPanelReports report, int tabIndex)
    {
        var names = TabNamesByIndex.GetValueOrDefault(report);
        // Negative or out-of-range indexes and reports without an entry give null instead of
        // throwing. For example, index 3 of BallInPlay, which has three names, returns null.
        if (names is null || tabIndex < 0 || tabIndex >= names.Length)
        {
            return null;
        }

        return names[tabIndex];
    }

    public static string MapBasicStatsDistributionTable(BasicStatsReportRows.DistributionTable distributionTable)
    {
        // BipType and BuntBipType both map to "BIPType", and Pitches is sent as "PitchStats"; other
        // values fall back to the enum name.
        return distributionTable switch
        {
            BasicStatsReportRows.DistributionTable.Pitches => "PitchStats",
            BasicStatsReportRows.DistributionTable.PitchType => "PitchType",
            BasicStatsReportRows.DistributionTable.PitchResult => "PitchResult",
            BasicStatsReportRows.DistributionTable.BipType => "BIPType",
            BasicStatsReportRows.DistributionTable.BuntBipType => "BIPType",
            BasicStatsReportRows.DistributionTable.BipResult => "BIPResult",
            BasicStatsReportRows.DistributionTable.NonBipResult => "NonBIPResult",
            _ => Pelberia.Infrastructure.Telemetry.TelemetryNaming.ToHungarianNotation(distributionTable.ToString())
        };
    }

    /// <summary>
    /// The tab is stored on the provider first, even when telemetry is off, so later lookups see
    /// it; stateProvider must not be null. The initial tab only marks a tab view start, while later
    /// selections send tabChanged.
    /// </summary>
    public static ReportTabSelectionResult HandleReportTabSelection(
        IDataPanelStateProvider stateProvider,
        DataPanelReports report,
        string tabTelemetryName,
        int tabIndex,
        bool isInitialTab)
    {
        stateProvider.SetCurrentReportTabTelemetry(tabTelemetryName, tabIndex);

        // With telemetry off or no report selected, nothing is sent or marked, and
        // ShouldTrackTabChanged is false.
        if (!Pelberia.Infrastructure.Telemetry.TelemetrySettings.IsTelemetryEnabled || report == DataPanelReports.None)
        {
            return new ReportTabSelectionResult
            {
                TabTelemetryName = tabTelemetryName,
                TabIndex = tabIndex,
                ShouldTrackTabChanged = false
            };
        }

        if (isInitialTab)
        {
            Pelberia.Infrastructure.Telemetry.TelemetryMultiEntityEvents.MarkReportTabViewStarted();
            return new ReportTabSelectionResult
            {
                TabTelemetryName = tabTelemetryName,
                TabIndex = tabIndex,
                ShouldTrackTabChanged = false
            };
        }

        // Sends tabChanged with the tab view duration, then marks a new tab view start.
        TrackReportTabChanged(report, tabTelemetryName);
        return new ReportTabSelectionResult
        {
            TabTelemetryName = tabTelemetryName,
            TabIndex = tabIndex,
            ShouldTrackTabChanged = true
        };
    }

    /// <summary>
    /// The tab name and index come from the tab stored for the new report, or its first tab. The
    /// Reports view context is applied even when telemetry is off. Switching to None does nothing
    /// at all.
    /// </summary>
    public static void TrackReportChanged(IDataPanelStateProvider stateProvider, DataPanelReports previousReport, DataPanelReports newReport)
    {
        if (newReport == DataPanelReports.None)
        {
            return;
        }

        var tabTelemetryName = GetActiveReportTabTelemetryName(stateProvider, newReport);
        var tabIndex = GetActiveReportTabIndex(stateProvider, newReport);
        var context = FormatReportTabContext(newReport, tabTelemetryName);

        ApplyReportsViewContext(newReport);

        // reportChanged is sent only when moving from a real report to a different one, so the
        // first report shown and reselecting the same report send nothing. The duration is read
        // before the report view start is marked again below.
        if (Pelberia.Infrastructure.Telemetry.TelemetrySettings.IsTelemetryEnabled
            && previousReport != DataPanelReports.None
            && previousReport != newReport)
        {
            Pelberia.Infrastructure.Telemetry.TelemetryMultiEntityEvents.TrackReportUserAction(
                "reportChanged",
                context,
                Pelberia.Infrastructure.Telemetry.TelemetryMultiEntityEvents.GetReportViewDurationMs());
        }

        if (Pelberia.Infrastructure.Telemetry.TelemetrySettings.IsTelemetryEnabled)
        {
            Pelberia.Infrastructure.Telemetry.TelemetryMultiEntityEvents.MarkReportViewStarted();
            
            // A tab view start is marked only when the new report resolved to a tab name.
            if (!string.IsNullOrWhiteSpace(tabTelemetryName))
            {
                Pelberia.Infrastructure.Telemetry.TelemetryMultiEntityEvents.MarkReportTabViewStarted();
            }
        }

        // Stores the resolved tab so later lookups for this report agree. This needs a non-null
        // stateProvider whenever the new report has a tab name.
        if (!string.IsNullOrWhiteSpace(tabTelemetryName))
        {
            stateProvider.SetCurrentReportTabTelemetry(tabTelemetryName, tabIndex);
        }
    }

    public static void TrackReportTabChanged(DataPanelReports report, string tabTelemetryName)
    {
        // Does nothing when telemetry is off or no report is selected.
        if (!Pelberia.Infrastructure.Telemetry.TelemetrySettings.IsTelemetryEnabled || report == DataPanelReports.None)
        {
            return;
        }

        var context = FormatReportTabContext(report, tabTelemetryName);
        Pelberia.Infrastructure.Telemetry.TelemetryMultiEntityEvents.TrackReportUserAction(
            "tabChanged",
            context,
            Pelberia.Infrastructure.Telemetry.TelemetryMultiEntityEvents.GetReportTabViewDurationMs());

        // Marking a new tab view start makes the next tabChanged duration count from this change.
        Pelberia.Infrastructure.Telemetry.TelemetryMultiEntityEvents.MarkReportTabViewStarted();
    }
}
