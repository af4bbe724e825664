/*
 * Defines lightweight game references for baseball and softball that share doubleheader, innings
 * and practice fields. Each reference type has an implicit conversion from its full game document,
 * so a game can be assigned where a reference is expected. A null document converts to null. Both
 * conversions copy the date, both teams, season, league, competition, doubleheader and innings
 * number.
 */
namespace LanvaLix.Sport.Baseball
{
  public abstract class BatballGameRef : GameRef
  {
    public int DoubleHeader { get; set; }
    public int InningsNumber { get; set; }
    public bool IsPracticeGame { get; set; }
  }

  public class BaseballGameRef : BatballGameRef
  {
    /// <summary>
    /// IsPracticeGame is not copied, so a ref made from a practice game reads false.
    /// </summary>
    public static implicit operator BaseballGameRef(BaseballGame document)
    {
      if (document == null)
      {
        return null;
      }

      return new BaseballGameRef
      {
        Date = document.Date,
        AwayTeam = document.AwayTeam,
        HomeTeam = document.HomeTeam,
        Season = document.Season,
        League = document.League,
        Competition = document.Competition,
        DoubleHeader = document.DoubleHeader,
        InningsNumber = document.InningsNumber
      };
    }
  }

  public class SoftballGameRef : BatballGameRef
  {
    /// <summary>
    /// Mirrors the baseball conversion field for field, and likewise leaves IsPracticeGame false.
    /// </summary>
    public static implicit operator SoftballGameRef(SoftballGame document)
    {
      if (document == null)
      {
        return null;
      }

      return new SoftballGameRef
      {
        Date = document.Date,
        AwayTeam = document.AwayTeam,
        HomeTeam = document.HomeTeam,
        Season = document.Season,
        League = document.League,
        Competition = document.Competition,
        DoubleHeader = document.DoubleHeader,
        InningsNumber = document.InningsNumber
      };
    }
  }
}
