using System.Collections.Generic;
using System.Linq;
using Pelberia.Editor.ViewModel.Extensions;

namespace Pelberia.Editor.ViewModel.Services.BoxScore
{
    /// <summary>
    /// The hierarchies whose tags name a player or a team, out of all hierarchies.
    /// </summary>
    internal abstract partial class GenericReportStatsParser
    {
        private HashSet<string> GetPlayerHierarchyIds()
        {
            return new HashSet<string>(_allHierarchies.GetPlayerHierarchies().Select(h => h.Id));
        }

        private HashSet<string> GetTeamHierarchyIds()
        {
            return new HashSet<string>(_allHierarchies.GetTeamHierarchies().Select(h => h.Id));
        }
    }
}
