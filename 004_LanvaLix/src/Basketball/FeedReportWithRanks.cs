/*
 * Extends a feed event report with an optional timestamp for its ranking values.
 */
using System;

namespace LanvaLix.Basketball
{
    public abstract class FeedReportWithRanks : FeedEventReport
    {
        public Nullable<DateTime> RankingValuesUpdated { get; set; }
    }
}
