/*
 * Displays one ProcedurePerformanceReportEntry. Its Value fills a text field, its Description
 * replaces the label, and its severity sets the tracker's validation level with the Mitigation
 * text as the message rather than the Description.
 */
using System;
using System.Collections.Generic;
using Pelberia.Common.JsonEditor;
using SynergyXR.ContentProcessingModule.Analyzer;
using TMPro;
using UnityEngine;

public class DisplayProcedurePerformanceEntry : DisplayBase
{
    [SerializeField] private TMP_Text _valueText;
    
    public override bool IsTypeSupported(Type type, List<string> parentPrefix)
    {
        return type == typeof(ProcedurePerformanceReportEntry);
    }

    public override void Setup(JsonWindowFrame frame, TypeInstanceTracker tracker, string label, bool nullable, DisplayBase parent, bool isNewSetup)
    {
        // The tracked value must be a non-null ProcedurePerformanceReportEntry; the cast and the
        // member reads below depend on it.
        var report = (ProcedurePerformanceReportEntry) tracker.Value;

        _valueText.text = report.Value;
        
        switch (report.Severity)
        {
            case IssueSeverity.None:
                tracker.SetCustomValidationError(ValidationErrorLevel.None);
                break;
            case IssueSeverity.Warning:
                tracker.SetCustomValidationError(ValidationErrorLevel.Warning, report.Mitigation);
                break;
            case IssueSeverity.Error:
                tracker.SetCustomValidationError(ValidationErrorLevel.Error, report.Mitigation);
                break;
            default:
                break;
        }
        // The label passed by the caller is ignored in favour of the entry's Description.
        base.Setup(frame, tracker, report.Description, nullable, parent, isNewSetup);
    }
}
