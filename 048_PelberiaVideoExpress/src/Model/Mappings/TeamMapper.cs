/*
 * Maps service team records into team view models holding only the ID and name, singly or as a
 * list in input order.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.VideoExpress.Model.Models;

namespace Pelberia.VideoExpress.Model.Mappings
{
    public static class TeamMapper
    {
        public static TeamModel ToTeamModel(this global::Pelberia.Video.Express.Models.Team team)
        {
            return new TeamModel
            {
                TeamID = team.Id,
                TeamName = team.Name
            };
        }

        public static List<TeamModel> ToTeamModels(this IEnumerable<global::Pelberia.Video.Express.Models.Team> teams)
        {
            return teams.Select(ToTeamModel).ToList();
        }
    }
}
