/*
 * Exposes eight divisions and two leagues from the games model as get-only properties, so callers
 * read each one by name.
 */
namespace Pelberia.Baseball.Model
{
    public interface IDbConstantsService
    {
        Pelberia.Baseball.Model.Games.Division AmericanLeagueEast { get; }

        Pelberia.Baseball.Model.Games.Division AmericanLeagueCentral { get; }

        Pelberia.Baseball.Model.Games.Division AmericanLeagueWest { get; }

        Pelberia.Baseball.Model.Games.Division NationalLeagueEast { get; }

        Pelberia.Baseball.Model.Games.Division NationalLeagueCentral { get; }

        Pelberia.Baseball.Model.Games.Division NationalLeagueWest { get; }

        /// <summary>
        /// NpbCnt and NpbPac are divisions like the six above, while College and JuniorCollege
        /// below are leagues.
        /// </summary>
        Pelberia.Baseball.Model.Games.Division NpbCnt { get; }

        Pelberia.Baseball.Model.Games.Division NpbPac { get; }

        Pelberia.Baseball.Model.Games.League College { get; }

        Pelberia.Baseball.Model.Games.League JuniorCollege { get; }
    }
}
