/*
 * Provides the scraped-source id and the external source type that scraped records inherit.
 */
using LanvaLix.Sport;

namespace LanvaLix.Scraped.Core
{

  public class ScrapedBase
  {
    public string SId { get; set; }

    public ExternalSourceType ExternalSourceType { get; set; }
  }

}
