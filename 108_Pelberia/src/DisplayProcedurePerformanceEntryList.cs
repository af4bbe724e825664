/*
 * Displays a list of report entries as a foldable list. The callout shows how many distinct pieces
 * of content the entries refer to, and the first entry's severity and description mark the tracker
 * before the base setup runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Common.JsonEditor;
using SynergyXR.ContentProcessingModule.Analyzer;
using TMPro;
using UnityEngine;

public class DisplayProcedurePerformanceEntryList : DisplayFoldableList
{
    [UnityEngine.SerializeField] protected TMP_Text _calloutText;

    /// <summary>
    /// Both checks must pass: the base list check and an exact match on
    /// List&lt;ProcedurePerformanceReportEntry&gt;.
    /// </summary>
    public override bool IsTypeSupported(Type type, List<string> parentPrefix)
    {
        if (!base.IsTypeSupported(type, parentPrefix))
        {
            return false;
        }
        
        return type == typeof(List<ProcedurePerformanceReportEntry>);
    }
    
    public override void Setup(JsonWindowFrame frame, TypeInstanceTracker tracker, string label, bool nullable, DisplayBase parent,
        bool isNewSetup)
    {
        UpdateEntryErrorState(tracker);
        
        base.Setup(frame, tracker, label, nullable, parent, isNewSetup);
    }

    protected override void SetTracker(TypeInstanceTracker tracker)
    {
        base.SetTracker(tracker);

        if (_calloutText != null)
        {
            // Reads _tracker, not the parameter, after base.SetTracker has run.
            var calloutNumber = GetCalloutFromTracker(_tracker);
            _calloutText.text = calloutNumber;
        }
    }

    private string GetCalloutFromTracker(TypeInstanceTracker tracker)
    {
        if (tracker.Value != null)
        {
            var issues = (List<ProcedurePerformanceReportEntry>) tracker.Value;
            // Counts distinct ContentName values, not entries. Three issues from two files show
            // "2"; entries with a null name count together as one value.
            return issues == null || issues.Count == 0 ? "0" : issues.Select(e => e.ContentName).Distinct().Count().ToString();
        }

        return "0";
    }
    
    private void UpdateEntryErrorState(TypeInstanceTracker tracker)
    {
        var issues = (List<ProcedurePerformanceReportEntry>) tracker.Value;
        // A null or empty list leaves the tracker's custom error untouched.
        if (issues == null || issues.Count == 0)
        {
            return;
        }
        
        // Only the first entry decides the level, even if a later entry is an Error and this one
        // is a Warning.
        SetCustomError(tracker, issues[0]);
    }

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
    
    
}
