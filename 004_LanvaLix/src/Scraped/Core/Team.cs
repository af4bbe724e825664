/*
 * Describes a scraped team with its full name, short name, abbreviation, country, state, city,
 * conference and division, all kept as strings.
 */
namespace LanvaLix.Scraped.Core
{
  public class Team
  {
    public string FullName { get; set; }
    public string ShortName { get; set; }
    public string Abbreviation { get; set; }
    public string Country { get; set; }
    public string State { get; set; }
    public string City { get; set; }
    public string Conference { get; set; }
    public string Division { get; set; }
  }
}
