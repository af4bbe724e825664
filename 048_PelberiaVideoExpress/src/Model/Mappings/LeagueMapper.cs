/*
 * Maps service league records into league view models, copying the ID and name and casting the
 * sport type to int.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.VideoExpress.Model.Models;

namespace Pelberia.VideoExpress.Model.Mappings
{
    public static class LeagueMapper
    {
        public static LeagueModel ToLeagueModel(this global::Pelberia.Video.Express.Models.League league)
        {
            return new LeagueModel
            {
                LeagueID = league.LeagueId,
                LeagueName = league.LeagueName,
                SportTypeID = (int)league.SportTypeId
            };
        }

        public static List<LeagueModel> ToLeagueModels(this IEnumerable<global::Pelberia.Video.Express.Models.League> leagues)
        {
            // Maps each league in input order into a new list.
            return leagues.Select(ToLeagueModel).ToList();
        }
    }
}
