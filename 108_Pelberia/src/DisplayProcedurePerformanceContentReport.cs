/*
 * Displays a ProcedurePerformanceContentReport, matched by exact type, as a plain foldable list.
 */
using System;
using System.Collections.Generic;
using Pelberia.Common.JsonEditor;

public class DisplayProcedurePerformanceContentReport : DisplayFoldableList
{
    public override bool IsTypeSupported(Type type, List<string> parentPrefix)
    {
        return type == typeof(ProcedurePerformanceContentReport);
    }
}
