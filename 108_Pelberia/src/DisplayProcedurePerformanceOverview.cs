/*
 * Displays a ProcedurePerformanceOverview, matched by exact type, as a foldable list with the base
 * list behaviour unchanged.
 */
using System;
using System.Collections.Generic;
using Pelberia.Common.JsonEditor;
using SynergyXR.ContentProcessingModule.Analyzer;

public class DisplayProcedurePerformanceOverview : DisplayFoldableList
{
    public override bool IsTypeSupported(Type type, List<string> parentPrefix)
    {
        return type == typeof(ProcedurePerformanceOverview);
    }
}
