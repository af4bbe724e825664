namespace LanvaLix.Basketball
{
    /// <summary>
    /// A descriptor for an expression used for filtering events to be included
    /// in a report.
    /// </summary>
    public class ReportExpressionDescriptor
    {
        /// <summary>
        /// The expression string used to filter events in the pelberia-expression-engine
        /// grammar. 
        /// </summary>
        public string EventsExpressionString { get; set; }

        /// <summary>
        /// Expression string used to filter PBPs in the pelberia-expression-engine
        /// grammar.
        /// </summary>
        public string PbpsExpressionString { get; set; }
    }                       		
}
