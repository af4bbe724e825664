using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LanvaLix.Basketball
{
    /// <summary>
    /// A descriptor for a report expression.
    /// </summary>
    public class ReportExpressionsDescriptor
    {
        /// <summary>
        /// The list of expression sets for filtering events for the report.
        /// </summary>
        [Required]
        public List<ReportExpressionDescriptor> Expressions { get; set; }

        /// <summary>
        /// The expression string for filtering the set of events to include in
        /// determining the number of games played, for reports that display both
        /// counting stats as well as per-game values.
        /// </summary>
        public string GamesPlayedExpression { get; set; }
    }                   
}
