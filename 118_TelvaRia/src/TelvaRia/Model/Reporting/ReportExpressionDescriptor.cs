namespace TelvaRia.Model.Reporting
{
    /// <summary>
    /// The filter expression of a report request, for the events report and for the
    /// play-by-play (pbps) report; either may be null when that report is not asked for.
    /// </summary>
    public class ReportExpressionDescriptor
    {
        public ReportExpressionDescriptor(string eventsExpressionString, string pbpsExpressionString)
        {
            EventsExpressionString = eventsExpressionString;
            PbpsExpressionString = pbpsExpressionString;
        }

        public string EventsExpressionString { get; }

        public string PbpsExpressionString { get; }
    }
}
