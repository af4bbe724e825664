/*
 * Matches the nested ProcedurePerformanceGenerating type so that it gets the base display with no
 * extra behaviour.
 */
using System;
using System.Collections.Generic;
using Pelberia.Common.JsonEditor;

public class DisplayProcedurePerformanceGenerating : DisplayBase
{
    public override bool IsTypeSupported(Type type, List<string> parentPrefix)
    {
        return type == typeof(ProcedurePerformanceReportEntry.ProcedurePerformanceGenerating);
    }
}
