/*
 * Presents one content report (model, texture, video, audio or document) as a foldable entry in
 * the JSON editor, deriving its label and validation marker from the report itself. Setup can swap
 * the incoming label for the value of a field named in the inspector, then UpdateEntryErrorState
 * dispatches on the runtime type of the tracked value and writes a custom validation error onto
 * the tracker. This runs before base.Setup, so the tracker already carries the error when the base
 * setup runs. RefreshToggleState hides the expand toggle for reports without issues, except model
 * reports, and the two SetCustomError overloads map IssueSeverity onto ValidationErrorLevel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Common.JsonEditor;
using SynergyXR.ContentProcessingModule.Analyzer;
using TMPro;
using UnityEngine;

public class DisplayProcedurePerformanceContent : DisplayFoldable
{
    /// <summary>
    /// Name of a field on the tracked report whose value replaces the label. When it is left empty,
    /// the label passed to Setup is kept.
    /// </summary>
    [SerializeField] private string _labelFieldName;

    /// <summary>
    /// Only these five exact types match; subclasses are rejected and parentPrefix is not
    /// consulted.
    /// </summary>
    public override bool IsTypeSupported(Type type, List<string> parentPrefix)
    {
        return
            type == typeof(ProcedurePerformanceModelContentReport) ||
            type == typeof(ProcedurePerformanceTextureReport) ||
            type == typeof(ProcedurePerformanceVideoContentReport) ||
            type == typeof(ProcedurePerformanceAudioContentReport) ||
            type == typeof(ProcedurePerformanceDocumentContentReport)
        ;
    }

    public override void Setup(JsonWindowFrame frame, TypeInstanceTracker tracker, string label, bool nullable, DisplayBase parent, bool isNewSetup)
    {
        if (!string.IsNullOrEmpty(_labelFieldName))
        {
            // Type.GetField(string) looks up public fields only; an unknown name returns null and
            // leaves the label unchanged. Calling GetType requires tracker.Value to be non-null
            // whenever a field name is configured.
            var labelField = tracker.Value.GetType().GetField(_labelFieldName);
            if (labelField != null)
            {
                // If the field exists but holds null, the label becomes null rather than falling
                // back to the passed label.
                label = labelField.GetValue(tracker.Value)?.ToString();
            }
        }
        // Must come before base.Setup so the custom error is already on the tracker during the
        // base setup.
        UpdateEntryErrorState(tracker);
        base.Setup(frame, tracker, label, nullable, parent, isNewSetup);
    }


    protected override void RefreshToggleState()
    {
        // The base state is applied first; this method only ever hides the toggle and never shows
        // it, so any other visibility comes from the base.
        base.RefreshToggleState();
        
        // For these contents we hide the expand toggle if there are no issues
        switch (_tracker.Value)
        {
            // A null Issues list counts the same as an empty one; either case hides the toggle,
            // leaving nothing to expand.
            case ProcedurePerformanceTextureReport report:
                if (report.Issues == null || report.Issues.Count == 0)
                {
                    _expandToggle.gameObject.SetActive(false);
                }
                break;
            case ProcedurePerformanceModelContentReport report:
                // Don't hide the toggle for model content reports, as it contains more than just issues
                break;
            case ProcedurePerformanceVideoContentReport report:
                if (report.Issues == null || report.Issues.Count == 0)
                {
                    _expandToggle.gameObject.SetActive(false);
                }

                break;
            case ProcedurePerformanceAudioContentReport report:
                if (report.Issues == null || report.Issues.Count == 0)
                {
                    _expandToggle.gameObject.SetActive(false);
                }

                break;
            case ProcedurePerformanceDocumentContentReport report:
                if (report.Issues == null || report.Issues.Count == 0)
                {
                    _expandToggle.gameObject.SetActive(false);
                }

                break;
            case null:
                Debug.LogError("DisplayProcedurePerformanceContent.RefreshToggleState: Trying to update error state when tracker.value is NULL", this);
                break;
            default:
                Debug.LogWarning("DisplayProcedurePerformanceContent.RefreshToggleState: Unknown content report type", this);
                break;
        }
    }

    /// <summary>
    /// Each branch sets a marker only when the report has issues, so a report without issues leaves
    /// the tracker's custom error as it was.
    /// </summary>
    private void UpdateEntryErrorState(TypeInstanceTracker tracker)
    {
        switch (tracker.Value)
        {
            case ProcedurePerformanceOverviewEntry report:
                UpdateOverviewEntryErrorState(tracker, report);
                break;
            case ProcedurePerformanceTextureReport report:
                UpdateImageEntryErrorState(tracker, report);
                break;
            case ProcedurePerformanceModelContentReport report:
                UpdateModelEntryErrorState(tracker, report);
                break;
            case ProcedurePerformanceVideoContentReport report:
                UpdateVideoEntryErrorState(tracker, report);
                break;
            case ProcedurePerformanceAudioContentReport report:
                UpdateAudioEntryErrorState(tracker, report);
                break;
            case ProcedurePerformanceDocumentContentReport report:
                UpdateDocumentEntryErrorState(tracker, report);
                break;
            case null:
                Debug.LogError("DisplayProcedurePerformanceContent.UpdateEntryErrorState: Trying to update error state when tracker.value is NULL", this);
                break;
            default:
                Debug.LogWarning("DisplayProcedurePerformanceContent.UpdateEntryErrorState: Unknown content report type", this);
                break;
        }
    }

    /// <summary>
    /// Takes the first issue from memory usage, triangles, draw calls and textures, in that order,
    /// and combines them into one marker. The level starts at Warning and is raised to Error if any
    /// collected issue is Error, so an issue with severity None still produces a Warning here. For
    /// example, a Warning on memory and an Error on triangles give two lines and level Error.
    /// </summary>
    private void UpdateModelEntryErrorState(TypeInstanceTracker tracker, ProcedurePerformanceModelContentReport report)
    {
        // Picks the first texture whose Issues list is non-null and non-empty; a null Textures
        // list yields null.
        var firstTextureWithError = report.Textures?.FirstOrDefault(t => t.Issues != null && t.Issues.Count > 0);
        // The property pattern fails on null, so a model without a flagged texture gives a null
        // issue here.
        var firstTextureIssue = firstTextureWithError is { Issues.Count: > 0 } ? firstTextureWithError.Issues[0] : null;

        // When any link in the chain is null, the comparison of the lifted int? is false, which
        // selects null instead of indexing.
        var firstTrisIssue = report.Tris?.ReportEntry?.Issues?.Count > 0 ? report.Tris.ReportEntry.Issues[0] : null;
        var firstDrawCallsIssue = report.DrawCalls?.ReportEntry?.Issues?.Count > 0 ? report.DrawCalls.ReportEntry.Issues[0] : null;
        var firstMemoryUsageIssue = report.MemoryUsage?.ReportEntry?.Issues?.Count > 0 ? report.MemoryUsage.ReportEntry.Issues[0] : null;
        
        var issueDescriptions = new List<string>();
        var worstError = IssueSeverity.Warning;
        if (firstMemoryUsageIssue != null)
        {
            issueDescriptions.Add(firstMemoryUsageIssue.Description);
            worstError = firstMemoryUsageIssue.Severity == IssueSeverity.Error ? IssueSeverity.Error : worstError;
        }
        if (firstTrisIssue != null)
        {
            issueDescriptions.Add(firstTrisIssue.Description);
            worstError = firstTrisIssue.Severity == IssueSeverity.Error ? IssueSeverity.Error : worstError;
        }
        if (firstDrawCallsIssue != null)
        {
            issueDescriptions.Add(firstDrawCallsIssue.Description);
            worstError = firstDrawCallsIssue.Severity == IssueSeverity.Error ? IssueSeverity.Error : worstError;
        }
        if (firstTextureIssue != null)
        {
            issueDescriptions.Add(firstTextureIssue.Description);
            worstError = firstTextureIssue.Severity == IssueSeverity.Error ? IssueSeverity.Error : worstError;
        }
        
        // Set the tracker's custom error to the collected issue descriptions if there are any sub-issues
        if (issueDescriptions.Count > 0)
        {
            // Inside this branch Count is at least 1, so every description is given the "◦  "
            // bullet and the lines are joined with newlines.
            SetCustomError(tracker, string.Join("\n", issueDescriptions.Select(description => (issueDescriptions.Count > 0 ? "◦  " : "") + description)), worstError);
        }
        
        // Set the textures list error state based on the first texture issue
        if (firstTextureIssue != null)
        {
            // Looks for the nested tracker that holds the texture list. If it is missing, the
            // method returns and only the parent tracker carries the combined error.
            var texturesTracker = tracker.NestedTrackers?.FirstOrDefault(c => c.ValueType == typeof(List<ProcedurePerformanceTextureReport>));
            if (texturesTracker == null)
            {
                return;
            }
            
            // The texture list tracker receives that single texture issue with its own severity,
            // not the combined worst level.
            SetCustomError(texturesTracker, firstTextureIssue);
        }
    }

    private void UpdateOverviewEntryErrorState(TypeInstanceTracker tracker, ProcedurePerformanceOverviewEntry overviewEntry)
    {
        // ReportEntry is dereferenced without a check, so overview entries must always have one;
        // only the first issue is shown.
        if (overviewEntry.ReportEntry.Issues == null || overviewEntry.ReportEntry.Issues.Count == 0)
        {
            return;
        }

        var firstIssue = overviewEntry.ReportEntry.Issues[0];
        SetCustomError(tracker, firstIssue.Description, firstIssue.Severity);
    }

    private void UpdateImageEntryErrorState(TypeInstanceTracker tracker, ProcedurePerformanceTextureReport report)
    {
        if (report.Issues == null || report.Issues.Count == 0)
        {
            return;
        }
        
        // Only the first issue is used, even when later issues in the list are more severe.
        SetCustomError(tracker, report.Issues[0]);
    }
    
    private void UpdateVideoEntryErrorState(TypeInstanceTracker tracker, ProcedurePerformanceVideoContentReport report)
    {
        if (report.Issues == null || report.Issues.Count == 0)
        {
            return;
        }
        
        SetCustomError(tracker, report.Issues[0]);
    }

    private void UpdateAudioEntryErrorState(TypeInstanceTracker tracker, ProcedurePerformanceAudioContentReport report)
    {
        if (report.Issues == null || report.Issues.Count == 0)
        {
            return;
        }
        
        SetCustomError(tracker, report.Issues[0]);
    }

    private void UpdateDocumentEntryErrorState(TypeInstanceTracker tracker, ProcedurePerformanceDocumentContentReport report)
    {
        if (report.Issues == null || report.Issues.Count == 0)
        {
            return;
        }
        
        SetCustomError(tracker, report.Issues[0]);
    }
    
    /// <summary>
    /// None clears the marker with no message, and Warning and Error pass the entry's Description.
    /// Any other enum value leaves the tracker unchanged.
    /// </summary>
    private void SetCustomError(TypeInstanceTracker tracker, ProcedurePerformanceReportEntry entry)
    {
        switch (entry.Severity)
        {
            case IssueSeverity.None:
                tracker.SetCustomValidationError(ValidationErrorLevel.None);
                break;
            case IssueSeverity.Warning:
                tracker.SetCustomValidationError(ValidationErrorLevel.Warning, entry.Description);
                break;
            case IssueSeverity.Error:
                tracker.SetCustomValidationError(ValidationErrorLevel.Error, entry.Description);
                break;
            default:
                break;
        }
    }
    
    /// <summary>
    /// Same mapping as the entry overload, for callers that have already chosen a message and
    /// severity, such as the combined model summary.
    /// </summary>
    private void SetCustomError(TypeInstanceTracker tracker, string description, IssueSeverity severity)
    {
        switch (severity)
        {
            case IssueSeverity.None:
                tracker.SetCustomValidationError(ValidationErrorLevel.None);
                break;
            case IssueSeverity.Warning:
                tracker.SetCustomValidationError(ValidationErrorLevel.Warning, description);
                break;
            case IssueSeverity.Error:
                tracker.SetCustomValidationError(ValidationErrorLevel.Error, description);
                break;
            default:
                break;
        }
    }
}
