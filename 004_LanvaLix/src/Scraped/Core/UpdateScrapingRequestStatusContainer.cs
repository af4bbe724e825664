/*
 * Reports one run of a scraping request: start, end, a separate uint duration that is not derived
 * from them, an optional raw result and the execution status.
 */
using System;

namespace LanvaLix.Scraped.Core
{
    public class UpdateScrapingRequestStatusContainer
    {
        public DateTime Start { get; set; }
        
        public DateTime End { get; set; }
        
        public uint Duration { get; set; }

        public string? ResultRaw { get; set; }
        
        public ScrapingRequestExecutionStatus Status { get; set; }
    }
}
