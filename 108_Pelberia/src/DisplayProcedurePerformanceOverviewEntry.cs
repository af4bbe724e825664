/*
 * Displays one overview entry. FormattedValue fills the value text, the ReportEntry's Description
 * becomes the label, and AggregatedSeverity sets the tracker's validation level, using the first
 * issue's description as the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Common.JsonEditor;
using SynergyXR.ContentProcessingModule.Analyzer;
using TMPro;
using UnityEngine;

public class DisplayProcedurePerformanceOverviewEntry : DisplayBase
{
    [SerializeField] private TMP_Text _valueText;
    
    public override bool IsTypeSupported(Type type, List<string> parentPrefix)
    {
        return type == typeof(ProcedurePerformanceOverviewEntry);
    }

    public override void Setup(JsonWindowFrame frame, TypeInstanceTracker tracker, string label, bool nullable, DisplayBase parent, bool isNewSetup)
    {
        var report = (ProcedurePerformanceOverviewEntry) tracker.Value;

        // The tracked value and its ReportEntry must be non-null; both are dereferenced without
        // checks.
        _valueText.text = report.ReportEntry.FormattedValue;

        // Issues must be non-null for Any to run. An empty list gives a null firstIssue, which
        // leads to an empty message below.
        var firstIssue = (report.ReportEntry.Issues.Any()) ? report.ReportEntry.Issues.First() : null;
        switch (report.ReportEntry.AggregatedSeverity)
        {
            case IssueSeverity.None:
                tracker.SetCustomValidationError(ValidationErrorLevel.None);
                break;
            case IssueSeverity.Warning:
                tracker.SetCustomValidationError(ValidationErrorLevel.Warning, firstIssue?.Description ?? "");
                break;
            case IssueSeverity.Error:
                tracker.SetCustomValidationError(ValidationErrorLevel.Error, firstIssue?.Description ?? "");
                break;
            default:
                break;
        }
        // The caller's label is replaced by the entry's description.
        base.Setup(frame, tracker, report.ReportEntry.Description, nullable, parent, isNewSetup);
    }
}
