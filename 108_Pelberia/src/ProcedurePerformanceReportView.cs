/*
 * Builds the view model that the display classes render from a ProcedureContentReport.
 * CreateFromReport copies procedure metadata into six overview entries with formatted values and
 * attaches limit checks to four of them through AddIssue. It then converts the model, image, video
 * and audio reports into per-content view types. GetReportIssues flattens a ContentReport into
 * warning and error entries, and FormatContentName strips the last extension from a name for
 * display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SynergyXR.ContentProcessingModule.Analyzer;
using SynergyXR.ContentProcessingModule.ContentMetadata;
using SynergyXR.ContentProcessingModule.Util;
using SynergyXR.ContentProcessingModule.Validation;
using UnityEngine;

public class ProcedurePerformanceReportView
{
    /// <summary>
    /// Summary totals for the whole procedure, matched by DisplayProcedurePerformanceOverview.
    /// </summary>
    public ProcedurePerformanceOverview Overview;
    /// <summary>
    /// Per-content reports, matched by DisplayProcedurePerformanceContentReport.
    /// </summary>
    public ProcedurePerformanceContentReport Content;
    
    public static ProcedurePerformanceReportView CreateFromReport(ProcedureContentReport report, ValidationConstants validationConstants)
    {
        ProcedureMetadata meta = report.Metadata;
        // Missing metadata is logged and replaced by a new ProcedureMetadata, so the overview
        // still builds from that object's default values.
        if (meta == null)
        {
            Debug.LogError("ProcedurePerformanceReportView: Report metadata is not a procedure");
            meta = new ProcedureMetadata();
        }

        var overview = new ProcedurePerformanceOverview()
        {
            Version = meta.ProcedureVersion,
            ContentType = meta.ContentType.ToString(),
            TotalMemoryUsage = new ProcedurePerformanceOverviewEntry
            {
                ReportEntry = new ReportEntry
                {
                    Description = "Total memory usage",
                    FormattedValue = FormatUtil.GetFormattedSizeBytes(meta.MemoryUsage)
                }
            },
            TotalDownloadSize = new ProcedurePerformanceOverviewEntry
            {
                ReportEntry = new ReportEntry
                {
                    Description = "Total download size",
                    FormattedValue = FormatUtil.GetFormattedSizeBytes(meta.DownloadSize),
                }
            },
            TotalSteps = new ProcedurePerformanceOverviewEntry
            {
                ReportEntry = new ReportEntry
                {
                    Description = "Total steps",
                    FormattedValue = meta.TotalSteps.ToString("N0"),
                }
            },
            UniqueFiles = new ProcedurePerformanceOverviewEntry
            {
                ReportEntry = new ReportEntry
                {
                    Description = "Unique files",
                    FormattedValue = meta.UniqueFiles.ToString("N0"),
                }
            },
            TotalTriangles = new ProcedurePerformanceOverviewEntry
            {
                ReportEntry = new ReportEntry
                {

                    Description = "Total triangles",
                    FormattedValue = meta.TotalTriangles.ToString("N0"),
                }
            },
            TotalDrawCalls = new ProcedurePerformanceOverviewEntry
            {
                ReportEntry = new ReportEntry
                {
                    Description = "Total drawcalls",
                    FormattedValue = meta.TotalDrawCalls.ToString("N0"),
                }
            }
        };
        // Converts bytes to whole megabytes, truncating at each division before the int cast.
        // 1,610,612,736 bytes becomes 1536 and 2,000,000 bytes becomes 1.
        int totalMemoryUsageMb = (int)(meta.MemoryUsage / 1024 / 1024);
        // Each limit is reached through null-conditional access, so a missing ProcedureValidation
        // or DefaultLimits passes null instead of throwing.
        overview.TotalMemoryUsage.ReportEntry.AddIssue(
            // Params
            totalMemoryUsageMb,
            validationConstants.ProcedureValidation?.DefaultLimits?.MemoryEstimateMb,
            // Default value
            ContentReport.CompareFunc.GreaterThan,
            "Large memory usage. No more than {1} recommended.",
            null,
            ContentReport.ReportStringFormat.Megabytes
        );

        int totalDownloadSizeMb = (int)(meta.DownloadSize / 1024 / 1024);
        overview.TotalDownloadSize.ReportEntry.AddIssue(
            // Params
            totalDownloadSizeMb,
            validationConstants.ProcedureValidation?.DefaultLimits?.DownloadSizeMb,
            // Default value
            ContentReport.CompareFunc.GreaterThan,
            "Large download size. No more than {1} recommended.",
            null,
            ContentReport.ReportStringFormat.Megabytes
        );

        // Triangles and draw calls are compared as raw counts and pass no string format argument,
        // unlike the two size checks.
        int totalTrianglesCount = meta.TotalTriangles;
        overview.TotalTriangles.ReportEntry.AddIssue(
            // Params
            totalTrianglesCount,
            validationConstants.ProcedureValidation?.DefaultLimits?.TriangleCnt,
            // Default value
            ContentReport.CompareFunc.GreaterThan,
            "Large number of triangles. This might affect performance. No more than {1} triangles recommended."
        );

        int totalDrawCallsCount = meta.TotalDrawCalls;
        overview.TotalDrawCalls.ReportEntry.AddIssue(
            // Params
            totalDrawCallsCount,
            validationConstants.ProcedureValidation?.DefaultLimits?.DrawcallCnt,
            // Default value
            ContentReport.CompareFunc.GreaterThan,
            "Procedure requires {0} drawcalls. This might affect performance. No more than {1} drawcalls recommended."
        );

        // Each content list is built with Select and materialized with ToList. Model reports also
        // receive validationConstants, while the others convert from the report alone. The source
        // report lists are enumerated without null checks.
        return new ProcedurePerformanceReportView()
        {
            Overview = overview,
            Content = new ProcedurePerformanceContentReport
            {
                ModelContentReports = report.ModelReports.Select(modelReport => ProcedurePerformanceModelContentReport.CreateFromReport(modelReport, validationConstants)).ToList(),
                ImageContentReports = report.ImageReports.Select(ProcedurePerformanceTextureReport.CreateFromReport).ToList(),
                VideoContentReports = report.VideoReports.Select(ProcedurePerformanceVideoContentReport.CreateFromReport).ToList(),
                AudioContentReports = report.AudioReports.Select(ProcedurePerformanceAudioContentReport.CreateFromReport).ToList(),
            }
        };
    }

    public static List<ProcedurePerformanceReportEntry> GetReportIssues(ContentReport report)
    {
        var issues = new List<ProcedurePerformanceReportEntry>();

        // Every Warning or Error issue becomes its own entry, so an entry with two warnings yields
        // two items. Issues with severity None are dropped.
        foreach (var reportEntry in report.AllEntries())
        {
            foreach (var issue in reportEntry.Issues)
            {
                switch (issue.Severity)
                {
                    case IssueSeverity.Warning:
                    case IssueSeverity.Error:
                        issues.Add(ProcedurePerformanceReportEntry.CreateFromReport(reportEntry, issue));
                        break;
                    case IssueSeverity.None:
                    default:
                        break;
                }
            }
        }

        return issues;
    }

    public static string FormatContentName(string contentName)
    {
        if (string.IsNullOrEmpty(contentName))
        {
            return "-";
        }
        
        // Cuts at the last dot only: "Engine.Model.fbx" becomes "Engine.Model", "readme" is
        // unchanged, and ".hidden" becomes an empty string. Null or empty input returns "-"
        // earlier.
        return contentName.Contains(".") ? contentName.Substring(0, contentName.LastIndexOf('.')) : contentName;
    }
}
