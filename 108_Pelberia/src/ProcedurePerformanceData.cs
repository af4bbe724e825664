/*
 * Turns analyzer reports for models, images, video, audio and documents into flat display objects
 * for a read-only performance report. Each type's static CreateFromReport copies a formatted name
 * and a short call-out (file size, plus dimensions for images), then adds either metric rows or
 * issue rows. Name formatting and issue gathering are delegated to ProcedurePerformanceReportView.
 * The model builder also converts each nested texture report through the texture builder and runs
 * limit checks from ValidationConstants on its memory, triangle and draw-call rows.
 * ProcedurePerformanceOverview holds six procedure-wide totals and exposes them as a list of
 * ReportEntry values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Pelberia.Common.JsonEditor;
using SynergyXR.ContentProcessingModule.Analyzer;
using SynergyXR.ContentProcessingModule.ContentMetadata;
using SynergyXR.ContentProcessingModule.Util;
using SynergyXR.ContentProcessingModule.Validation;
using BelvoTo.ContentSystem.DataManagement;
using UnityEngine;

public class ProcedurePerformanceOverview
{
    [HideNullOption, HideDelete, CustomReadOnly]
    public string Version;
    [HideInEditor] public string ContentType;
    public ProcedurePerformanceOverviewEntry TotalMemoryUsage;
    public ProcedurePerformanceOverviewEntry TotalDownloadSize;
    public ProcedurePerformanceOverviewEntry TotalSteps;
    public ProcedurePerformanceOverviewEntry UniqueFiles;
    public ProcedurePerformanceOverviewEntry TotalTriangles;
    public ProcedurePerformanceOverviewEntry TotalDrawCalls;

    /// <summary>
    /// Returns the six entries in a fixed order: memory, download size, steps, unique files,
    /// triangles, draw calls. Every field must be set first, because reading ReportEntry through a
    /// null field throws NullReferenceException.
    /// </summary>
    public List<ReportEntry> GetEntries()
    {
        return new List<ReportEntry>
        {
            TotalMemoryUsage.ReportEntry,
            TotalDownloadSize.ReportEntry,
            TotalSteps.ReportEntry,
            UniqueFiles.ReportEntry,
            TotalTriangles.ReportEntry,
            TotalDrawCalls.ReportEntry
        };
    }
}

public class ProcedurePerformanceOverviewEntry
{
    public ReportEntry ReportEntry { get; set; }
}


/// <summary>
/// Groups the converted per-content reports by media kind.
/// </summary>
public class ProcedurePerformanceContentReport
{
    [HideNullOption, HideDelete, HidePlus, CustomReadOnly]
    public List<ProcedurePerformanceModelContentReport> ModelContentReports;
    [HideNullOption, HideDelete, HidePlus, CustomReadOnly]
    public List<ProcedurePerformanceTextureReport> ImageContentReports;
    [HideNullOption, HideDelete, HidePlus, CustomReadOnly]
    public List<ProcedurePerformanceVideoContentReport> VideoContentReports;
    [HideNullOption, HideDelete, HidePlus, CustomReadOnly]
    public List<ProcedurePerformanceAudioContentReport> AudioContentReports;
}


public class ProcedurePerformanceModelContentReport
{
    [HideInEditor]
    public string ContentName;
    [HideInEditor]
    public string ContentCallOut;
    [HideNullOption, HideDelete, CustomReadOnly]
    public ProcedurePerformanceOverviewEntry MemoryUsage;
    [HideNullOption, HideDelete, CustomReadOnly]
    public ProcedurePerformanceOverviewEntry Tris;
    [HideNullOption, HideDelete, CustomReadOnly]
    public ProcedurePerformanceOverviewEntry MorphTargetsPerMesh;
    [HideNullOption, HideDelete, CustomReadOnly]
    public ProcedurePerformanceOverviewEntry DrawCalls;
    [HideNullOption, HideDelete, CustomReadOnly]
    public ProcedurePerformanceOverviewEntry Animations;
    [HideNullOption, HideDelete, HidePlus, CustomReadOnly]
    public List<ProcedurePerformanceTextureReport> Textures;

    /// <summary>
    /// Builds the model view from its name, a size call-out, one converted row per nested texture
    /// report, five metric rows and limit checks on three of them. In the metric rows, missing
    /// metadata values fall back to 0 through ??, so the formatted text is still produced.
    /// </summary>
    public static ProcedurePerformanceModelContentReport CreateFromReport(ModelContentReport report, ValidationConstants validationConstants)
    {
        // Textures passes the texture builder as a method group, so each texture report becomes
        // one ProcedurePerformanceTextureReport in the same order.
        ProcedurePerformanceModelContentReport procedurePerformanceModel = new ProcedurePerformanceModelContentReport
        {
            ContentName = ProcedurePerformanceReportView.FormatContentName(report.Metadata.ContentName),
            ContentCallOut = FileUtilities.GetFormattedFileSize(report.Metadata.MemoryUsage),
            Textures = report.TextureReports.Select(ProcedurePerformanceTextureReport.CreateFromReport).ToList()
        };

        procedurePerformanceModel.MemoryUsage = new ProcedurePerformanceOverviewEntry
        {
            ReportEntry = new ReportEntry
            {
                Description = "Memory usage",
                FormattedValue = FormatUtil.GetFormattedSizeBytes(report.Metadata?.MemoryUsage ?? 0)
            }
        };

        // N0 formats a whole number with group separators and no decimals, so 1234567 triangles
        // show as 1,234,567 in an en-US culture, and a null count shows as 0.
        procedurePerformanceModel.Tris = new ProcedurePerformanceOverviewEntry
        {
            ReportEntry = new ReportEntry
            {
                Description = "Total triangles",
                FormattedValue = $"{report.Metadata?.TriangleCount ?? 0:N0}",
            }
        };

        procedurePerformanceModel.DrawCalls = new ProcedurePerformanceOverviewEntry
        {
            ReportEntry = new ReportEntry
            {
                Description = "Drawcalls",
                FormattedValue = $"{report.Metadata?.DrawCallCount ?? 0:N0}",
            }
        };
        
        procedurePerformanceModel.MorphTargetsPerMesh = new ProcedurePerformanceOverviewEntry
        {
            ReportEntry = new ReportEntry
            {
                Description = "Morph targets per mesh",
                FormattedValue = $"{report.Metadata?.MorphTargetCount ?? 0:N0}",
            }
        };

        // Animations shows the number of animation reports rather than a metadata value, and a
        // null list counts as 0.
        procedurePerformanceModel.Animations = new ProcedurePerformanceOverviewEntry
        {
            ReportEntry = new ReportEntry
            {
                Description = "Animations",
                FormattedValue = $"{report.AnimationReports?.Count ?? 0:N0}",
            }
        };


        // Converts bytes to whole megabytes with the fraction dropped. For example, 5,767,168
        // bytes is 5.5 MB and is stored as 5.
        int memoryUsage = (int)((report.Metadata?.MemoryUsage ?? 0) / 1024 / 1024);

        // Each check passes AddIssue the measured value and a limit read through ?. chains, which
        // is null when ModelValidation or DefaultLimits is missing. It also passes a LargerThan
        // comparison and message text with a {1} placeholder. Only the memory check adds a
        // mitigation hint and a Megabytes format, and it uses the megabyte figure to match the
        // MemoryEstimateMb limit.
        procedurePerformanceModel.MemoryUsage.ReportEntry.AddIssue(memoryUsage, validationConstants.ModelValidation?.DefaultLimits?.MemoryEstimateMb, ContentReport.CompareFunc.LargerThan, "Large memory usage. No more than {1} recommended.", "Reduce texture resolutions or number of triangles.", ContentReport.ReportStringFormat.Megabytes);
        procedurePerformanceModel.Tris.ReportEntry.AddIssue(report.Metadata?.TriangleCount, validationConstants.ModelValidation?.DefaultLimits?.TriangleCnt, ContentReport.CompareFunc.LargerThan, "Large number of triangles. This might affect performance. No more than {1} triangles recommended.");
        procedurePerformanceModel.DrawCalls.ReportEntry.AddIssue(report.Metadata?.DrawCallCount, validationConstants.ModelValidation?.DefaultLimits?.DrawCalls, ContentReport.CompareFunc.LargerThan, "High number of drawcalls. This will affect performance. No more than {1} drawcalls recommended.");

        return procedurePerformanceModel;
    }
    
}

public class ProcedurePerformanceTextureReport
{
    [HideInEditor]
    public string ContentName;
    [HideInEditor]
    public string ContentCallOut;
    [HideNullOption, HideDelete, HidePlus, CustomReadOnly]
    public List<ProcedurePerformanceReportEntry> Issues;

    /// <summary>
    /// When Metadata is null, logs an error and continues with a fresh ImageMetadata. The call-out
    /// is then built from that object's width, height and size instead of throwing.
    /// </summary>
    public static ProcedurePerformanceTextureReport CreateFromReport(ImageContentReport report)
    {
        var metadata = report.Metadata;
        if (metadata == null)
        {
            Debug.LogError($"ProcedurePerformanceTextureReport: Metadata on ImageContentReport is not of type ImageMetadata");
            metadata = new ImageMetadata();
        }

        // The call-out reads as width x height followed by the formatted size, for example
        // 1024x512 and then the size text.
        return new ProcedurePerformanceTextureReport
        {
            ContentName = ProcedurePerformanceReportView.FormatContentName(metadata.ContentName),

            ContentCallOut = $"{metadata.Width}x{metadata.Height}, {FileUtilities.GetFormattedFileSize(metadata.MemoryUsage)}",
            Issues = ProcedurePerformanceReportView.GetReportIssues(report)
        };
    }
}


public class ProcedurePerformanceVideoContentReport
{
    [HideInEditor]
    public string ContentName;
    [HideInEditor]
    public string ContentCallOut;
    [HideNullOption, HideDelete, HidePlus, CustomReadOnly]
    public List<ProcedurePerformanceReportEntry> Issues;

    /// <summary>
    /// Requires report.Metadata to be non-null, since both the name and the size are read from it.
    /// </summary>
    public static ProcedurePerformanceVideoContentReport CreateFromReport(VideoContentReport report)
    {
        return new ProcedurePerformanceVideoContentReport
        {
            ContentName = ProcedurePerformanceReportView.FormatContentName(report.Metadata.ContentName),

            ContentCallOut = FileUtilities.GetFormattedFileSize(report.Metadata.MemoryUsage),
            Issues = ProcedurePerformanceReportView.GetReportIssues(report)
        };
    }
}

public class ProcedurePerformanceAudioContentReport
{
    [HideInEditor]
    public string ContentName;
    [HideInEditor]
    public string ContentCallOut;
    [HideNullOption, HideDelete, HidePlus, CustomReadOnly]
    public List<ProcedurePerformanceReportEntry> Issues;

    public static ProcedurePerformanceAudioContentReport CreateFromReport(AudioContentReport report)
    {
        return new ProcedurePerformanceAudioContentReport
        {
            ContentName = ProcedurePerformanceReportView.FormatContentName(report.Metadata.ContentName),
            ContentCallOut = FileUtilities.GetFormattedFileSize(report.Metadata.MemoryUsage),
            Issues = ProcedurePerformanceReportView.GetReportIssues(report)
        };
    }
}

public class ProcedurePerformanceDocumentContentReport
{
    [HideInEditor]
    public string ContentName;
    [HideInEditor]
    public string ContentCallOut;
    [HideNullOption, HideDelete, HidePlus, CustomReadOnly]
    public List<ProcedurePerformanceReportEntry> Issues;

    /// <summary>
    /// Works like the video and audio builders, producing a name, a size call-out and issue rows
    /// gathered by GetReportIssues. Metadata must be non-null.
    /// </summary>
    public static ProcedurePerformanceDocumentContentReport CreateFromReport(DocumentContentReport report)
    {
        return new ProcedurePerformanceDocumentContentReport
        {
            ContentName = ProcedurePerformanceReportView.FormatContentName(report.Metadata.ContentName),
            ContentCallOut = FileUtilities.GetFormattedFileSize(report.Metadata.MemoryUsage),
            Issues = ProcedurePerformanceReportView.GetReportIssues(report)
        };
    }
}

/// <summary>
/// One issue row, as listed under an image, video, audio or document report.
/// </summary>
public class ProcedurePerformanceReportEntry
{
    [HideInEditor]
    public string ContentName;
    [HideInEditor]
    public IssueSeverity Severity;
    [HideInEditor]
    public string Description;
    [HideInEditor]
    public string Mitigation;
    [HideInEditor]
    public string Value;

    /// <summary>
    /// Flattens one issue of one entry into a row: ContentName takes the entry's Description and
    /// Value takes its FormattedValue, while severity, description and mitigation come from the
    /// issue. An entry with several issues needs one call per issue, and each row repeats the
    /// entry's label and value.
    /// </summary>
    public static ProcedurePerformanceReportEntry CreateFromReport(ReportEntry entry, Issue issue)
    {
        return new ProcedurePerformanceReportEntry
        {
            ContentName = entry.Description,
            Severity = issue.Severity,
            Description = issue.Description,
            Mitigation = issue.Mitigation,
            Value = entry.FormattedValue
        };
    }

    public class ProcedurePerformanceGenerating
    {
    }
}
