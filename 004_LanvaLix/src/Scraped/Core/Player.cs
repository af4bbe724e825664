/*
 * Describes a scraped player with personal details, roster status, and the entities the player has
 * been resolved to. Numeric and date fields are nullable, so a value the source did not provide
 * can stay unset.
 */
using System;

namespace LanvaLix.Scraped.Core
{
  public class Player : ScrapedBase
  {
    public string Firstname { get; set; }

    public string Lastname { get; set; }

    public DateTime? BirthDate { get; set; }

    public int? HeightInches { get; set; }

    public int? WeightPounds { get; set; }

    public string BirthPlace { get; set; }

    public string CurrentTeam { get; set; }

    public string Season { get; set; }

    public RosterStatus? RosterStatus { get; set; }

    public string RosterStatusMessage { get; set; }

    /// <summary>
    /// Holds document references to the resolved player, season and team, not full objects.
    /// </summary>
    public PlayerResolvedEntities ResolvedEntities { get; set; }

    public int? Number { get; set; }

    /// <summary>
    /// name of high school player attended, if applicable
    /// </summary>
    public string HighSchool { get; set; }

    /// <summary>
    /// Year the player graduated high school
    /// </summary>
    public int? HighSchoolGraduationYear { get; set; }
  }

  /// <summary>
  /// Unlike PlayerResolvedEntities, this type holds a full LanvaLix.Sport.Player for the player.
  /// Player.ResolvedEntities uses the other type, not this one.
  /// </summary>
  public class PlayerResolvedEntites
  {
    public LanvaLix.Sport.Player Player { get; set; }
    public DocumentRef Season { get; set; }
    public DocumentRef Team { get; set; }
  }

  public class PlayerResolvedEntities
  {
    public DocumentRef Player { get; set; }
    public DocumentRef Season { get; set; }
    public DocumentRef Team { get; set; }
  }
}
