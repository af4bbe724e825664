/*
 * Pairs a scraper id with the array of URLs it scrapes.
 */
namespace LanvaLix.Scraped.Core
{
  public class Scraper
  {
    public string ScraperId { get; set; }
    public string[] ScraperUrls { get; set; }
  }
}
