/*
 * Gives the filter and paging values for a search of scraping requests. Every filter is nullable,
 * so it can be left unset, and ExecutionStatuses lets a single query match several statuses.
 */
using System;
using System.Collections.Generic;

namespace LanvaLix.Scraped.Core
{
    public class SearchScrapingRequestsQuery
    {
      public string Url { get; set; }
      public DateTime? ExecutionStart { get; set; }
      public DateTime? ExecutionEnd { get; set; }
      public string AgentId { get; set; }
      public string LeagueId { get; set; }
      public List<ScrapingRequestExecutionStatus> ExecutionStatuses { get; set; }
      public int? Skip { get; set; }
      public int? Take { get; set; }
    }
}
