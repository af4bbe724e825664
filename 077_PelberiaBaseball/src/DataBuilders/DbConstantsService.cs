/*
 * Exposes selected division and league constants through an IDbConstantsService instance. Each
 * property reads the static DbConstants value on every access, so code that depends on the
 * interface sees the same objects as DbConstants without referring to the static class.
 */
using System.Runtime.CompilerServices;

using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;


namespace Pelberia.Baseball.DataBuilders
{
  /// <summary>
  ///   This object provides access to selected DbConstants items.
  /// </summary>
  public class DbConstantsService: IDbConstantsService
  {
    #region Divisions

    public Division AmericanLeagueEast => DbConstants.Divisions.AmericanLeagueEast;

    public Division AmericanLeagueCentral => DbConstants.Divisions.AmericanLeagueCentral;

    public Division AmericanLeagueWest => DbConstants.Divisions.AmericanLeagueWest;

    public Division NationalLeagueEast => DbConstants.Divisions.NationalLeagueEast;

    public Division NationalLeagueCentral => DbConstants.Divisions.NationalLeagueCentral;

    public Division NationalLeagueWest => DbConstants.Divisions.NationalLeagueWest;

    /// <summary>
    /// The short property names NpbCnt and NpbPac map to the NpbCentral and NpbPacific constants.
    /// </summary>
    public Division NpbCnt => DbConstants.Divisions.NpbCentral;

    public Division NpbPac => DbConstants.Divisions.NpbPacific;

    #endregion

    #region Leagues

    public League College => DbConstants.Leagues.College;

    public League JuniorCollege => DbConstants.Leagues.JuniorCollege;

    #endregion
  }
}
