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
    }
}
