using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Editor.ViewModel.Interfaces;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.Perspectives
{
    /// <summary>
    /// This "perspective" shows the same ungrouped view as the Classic perspective, but only uses the
    /// Team node of the hierarchy to determine the row structure
    /// </summary>
    internal class TeamHierarchyTimelineBridgeAssistant : ClassicHierarchyTimelineBridgeAssistant
    {
        private readonly string _teamName;

        /// <summary>
        /// Offense and defense tags are left out so rows come only from the team node.
        /// </summary>
        protected override bool IncludeOffenseDefenseTags
        {
            get { return false; }
        }

        public TeamHierarchyTimelineBridgeAssistant(ITagHierarchyRepository tagHierarchyRepository, CreateIncidentViewModelDelegate createIncident, string teamName) :
            base(tagHierarchyRepository, createIncident)
        {
            _teamName = teamName;
        }

        /// <summary>
        /// A tag counts as the team's only when its text equals the team name exactly, so case or
        /// spacing differences do not match.
        /// </summary>
        private bool IsTeamTag(EventTag t)
        {
            return t.Text == _teamName;
        }
    }
}
