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

        /// <summary>The advanced tagging screen is the PCLA component.</summary>
        AdvancedTagging = Pcla,

        /// <summary>The multigame shot chart is the MGSC component.</summary>
        Multigame = Mgsc,

        /// <summary>The "openpcla" launch command opens My Teams, the PCLA component.</summary>
        MyTeams = Pcla,

        /// <summary>The "openmgsc" launch command opens My Game Statistics, the MGSC component.</summary>
        MyGameStatistics = Mgsc,

        /// <summary>The tag editor (sign-in, saved reports, playlists) is part of the PCLA component.</summary>
        TagEditor = Pcla,

        /// <summary>The tagging reports are the PCLA component.</summary>
        Taggger = Pcla,

        /// <summary>The multigame editor is the MGSC component.</summary>
        MultigameEditor = Mgsc,

        /// <summary>No component: views outside the known ones.</summary>
        Null = None,

        /// <summary>The lineups report is part of the PCLA component.</summary>
        Lineup = Pcla,

        /// <summary>The client side of the shared filters.</summary>
        Client = Shared,
    }
}
