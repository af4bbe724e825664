/*
 * Maps season-league records into view models holding the season and league IDs, the league name,
 * the default flag and the sport type as an int.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.VideoExpress.Model.Models;

namespace Pelberia.VideoExpress.Model.Mappings
{
    public static class SeasonLeagueMapper
    {
        public static SeasonLeagueModel ToSeasonLeagueModel(this global::Pelberia.Video.Express.Models.SeasonLeague seasonLeague)
        {
            return new SeasonLeagueModel
            {
                SeasonID = seasonLeague.SeasonId,
                LeagueID = seasonLeague.LeagueId,
                LeagueName = seasonLeague.LeagueName,
                IsDefault = seasonLeague.IsDefault,
                SportTypeID = (int)seasonLeague.SportTypeId
            };
        }

        public static List<SeasonLeagueModel> ToSeasonLeagueModels(this IEnumerable<global::Pelberia.Video.Express.Models.SeasonLeague> seasonLeagues)
        {
            // Maps each record in input order into a new list.
            return seasonLeagues.Select(ToSeasonLeagueModel).ToList();
        }
    }
}
