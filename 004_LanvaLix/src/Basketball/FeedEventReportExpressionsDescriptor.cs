/*
 * Abstract base holding a list of expression strings, null until set.
 */
using System.Collections.Generic;

namespace LanvaLix.Basketball
{
    public abstract class FeedEventReportExpressionsDescriptor
    {
        public List<string> Expressions { get; set; }
    }
}
