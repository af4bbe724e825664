/*
 * Records one scraping run and its parameters. It holds the agent that ran it, the target URL,
 * start and end times with a duration, the raw result, the execution status, and the sport and
 * league.
 */
using System;
using System.Collections.Generic;

namespace LanvaLix.Scraped.Core
{
  public class ScrapingRequest : ApiEntity
  {
    public AgentRef Agent { get; set; }

    public string Url { get; set; }

    public DateTime ExecutionStart { get; set; }

    public DateTime ExecutionEnd { get; set; }

    /// <summary>
    /// Stored as uint, so the value cannot be negative. It is set separately from ExecutionStart
    /// and ExecutionEnd and is not computed from them here.
    /// </summary>
    public uint ExecutionDurationMilis { get; set; }

    public string ExecutionResultRaw { get; set; }

    public ScrapingRequestExecutionStatus ExecutionStatus { get; set; }

    public DocumentRef Sport { get; set; }
    public DocumentRef League { get; set; }
    public ScrapingRequestParameters Parameters { get; set; }
  }

  public class ScrapingRequestParameters
  {
    public ScrapingDataType DataType { get; set; }
    public ScrapingMode Mode { get; set; }
    /// <summary>
    /// Extra parameters are kept as untyped values keyed by name, so readers must cast each value
    /// themselves.
    /// </summary>
    public Dictionary<string, object> Parameters { get; set; }
  }
}
