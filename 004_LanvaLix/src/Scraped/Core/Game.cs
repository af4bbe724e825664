/*
 * Describes a scraped game. The Game class keeps venue, conference, division, season, competition
 * and broadcaster values as scraped strings and ids. Team names and ids are grouped in GameTeams,
 * and date and time data is grouped in GameTime. GameTime keeps the year, month, day, hour and
 * minute separately, alongside the raw date string, the time zone name, a UTC date, and two flags
 * that record whether the time or the time zone was defaulted.
 */
using System;
using System.Collections.Generic;
using LanvaLix.Sport;

namespace LanvaLix.Scraped.Core
{
  public class Game : ScrapedBase
  {
    public string VenueId { get; set; }
    public string Venue { get; set; }
    public string Conference { get; set; }
    public string Division { get; set; }
    public GameTeams GameTeams { get; set; }
    public GameTime GameTime { get; set; }
    public string Season { get; set; }
    public string SeasonId { get; set; }
    public string CompetitionId { get; set; }
    public string Competition { get; set; }
    public List<string> Broadcasters { get; set; }
  }

  public class GameTeams
  {
    public string AwayTeamId { get; set; }
    public string AwayTeam { get; set; }
    public string HomeTeamId { get; set; }
    public string HomeTeam { get; set; }
  }

  public class GameTime
  {
    /// <summary>
    /// Sets the hour and minute to 0 and both defaulted flags to false. These are the same values
    /// the fields would get by default, so a new GameTime reads as midnight with nothing marked as
    /// defaulted.
    /// </summary>
    public GameTime()
    {
      GameHour = 0;
      GameMinute = 0;
      DefaultedTime = false;
      DefaultedTimezone = false;
    }

    public int GameYear { get; set; }
    public int GameMonth { get; set; }
    public int GameDay { get; set; }
    public int GameHour { get; set; }
    public int GameMinute { get; set; }
    public string GameDateStr { get; set; }
    public string TimeZoneName { get; set; }
    public DateTime UtcDate { get; set; }
    public bool DefaultedTime { get; set; }
    public bool DefaultedTimezone { get; set; }
  }
}
