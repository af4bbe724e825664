using System;
using System.Collections.Generic;

namespace LanvaLix.Annotation
{
    /// <summary>
    /// Baseball annotation listing one entry per phase for which a QA report was generated.
    /// </summary>
    public class GeneratedQaReportAnnotation : BaseballAnnotation
    {
        /// <summary>
        /// Gets or sets the generated phases.
        /// </summary>
        public List<GeneratedQaReportPhaseAnnotation> GeneratedPhases { get; set; }
    }

    /// <summary>
    /// One generated report entry, keyed by its phase number and the date it was produced.
    /// </summary>
    public class GeneratedQaReportPhaseAnnotation
    {
        /// <summary>
        /// Gets or sets the phase for which the report is about.
        /// </summary>
        public uint Phase { get; set; }

        /// <summary>
        /// Gets or sets the date when the report was generated.
        /// </summary>
        public DateTime GeneratedDate { get; set; }
    }
}
