/*
 * Describes a scraped season by name, description, sport, an optional league and an optional
 * reference date.
 */
using System;

namespace LanvaLix.Scraped.Core
{
  public class Season
  {
    public string Name { get; set; }
    public string Description { get; set; }
    public uint SportIid { get; set; }
    public uint? LeagueIid { get; set; }
    public DateTime? ReferenceDate { get; set; }
  }
}
