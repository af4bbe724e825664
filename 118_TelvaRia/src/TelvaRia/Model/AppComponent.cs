using System;

namespace TelvaRia.Model  
{
    /// <summary>
    /// Represents the application components.
    /// </summary>
    [Flags]
    public enum AppComponent
    {
        /// <summary>
        /// These are flags that can be combined; None is 0.
        /// </summary>
        None = 0,

        Pcla = 1,

        Mgsc = 2,

        Shared = 4,

        /// <summary>The "My Teams" landing of a launch context.</summary>
        MyTeams = 8,

        /// <summary>The tag query builder.</summary>
        TagEditor = 16,

        /// <summary>The advanced tagging screen is the PCLA component.</summary>
        AdvancedTagging = Pcla,

        /// <summary>The multigame shot chart is the MGSC component.</summary>
        Multigame = Mgsc,
    }
}
