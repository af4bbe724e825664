using System;

namespace TelvaRia.Model.DataFilters.Expressions
{
    /// <summary>
    /// As a Flags enum with no zero member, a value of 0 names no stage.
    /// </summary>
    [Flags]
    public enum ReportGenerationStageType
    {
        //1. Do not go with second stage
        Default = 0x01,

        //2. Do go with seconds stage (e.g. lineup)
        Post = 0x02,

        // The stage names the report generation uses: the first stage takes every filter after the
        // possessions are selected, the second one runs before that selection.
        AfterPossessionSelection = Default,
        BeforePossessionSelection = Post,
        AndGroups = Default,
        Secondary = Post,
        P_Complete = Default,
        C_Combined = Post,
        C_Stable = 0x04,
        Inputs = 0x08,
    }
}
