/*
 * Displays a texture list only when the type matches and the parent prefix contains "Textures".
 * The callout shows how many textures the list holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Common.JsonEditor;
using SynergyXR.ContentProcessingModule.Analyzer;
using TMPro;
using UnityEngine;

public class DisplayProcedurePerformanceTextures : DisplayFoldableList
{
    [SerializeField]
    private TMP_Text _calloutText;
    
    public override bool IsTypeSupported(Type type, List<string> parentPrefix)
    {
        // The same list type elsewhere is rejected unless a "Textures" segment appears in
        // parentPrefix.
        return type == typeof(List<ProcedurePerformanceTextureReport>) && parentPrefix.Contains("Textures");
    }

    protected override void SetTracker(TypeInstanceTracker tracker)
    {
        base.SetTracker(tracker);

        if (_calloutText != null)
        {
            var list = (List<ProcedurePerformanceTextureReport>) tracker.Value;
            // The list must be non-null. The count includes textures with no issues, so four
            // textures with one flagged show "4".
            _calloutText.text = list.Count.ToString();
        }
    }
}
