/*
 * Bundles a row of any reference type with a grid column into one immutable object, so both travel
 * as one command argument.
 */
using TelvaRia.Core.ViewModels.DataPanel;

namespace TelvaRia.Core.ViewModels.ReportGrid
{
    public class ReportLineLinkCommandParameter<TRow> 
    where TRow : class
    { 
        public ReportLineLinkCommandParameter(TRow row, TagReportsColumn column)
        {
            Row = row;
            Column = column;
        }

        public TRow Row { get; }

        public TagReportsColumn Column { get; }
    }
}
