using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.ViewModel.Model;
using Pelberia.Editor.ViewModel.Model.BoxScore;
using Pelberia.Editor.ViewModel.Panels;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using System.Collections.Generic;
using System.Linq;
using TagHierarchy = Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy.TagHierarchy;

namespace Pelberia.Editor.ViewModel.Services.BoxScore
{
    /// <summary>
    /// Reports one stat column for each distinct user tag found in the clips, instead of a fixed
    /// set for a sport.
    /// </summary>
    internal class UserTagReportStatsParser : GenericReportStatsParser
    {
        private TagHierarchy _userTagsHierarchy;

        private TagHierarchyAndTextReportStat[] _rowStatsConfiguration;

        public override string SportId => null; // this parser is not associated with a specific sport
        protected override bool HasTeamOnlyRow => false; // user tags do not need team info so don't try to treat the tag as a team in case it has one
        protected override bool AllowDummyPlayer => true; // user tags needs stats not associated with players
        protected override bool FilterOutUserTags => false; // in this case, we want to include user tags

        public UserTagReportStatsParser(ITagHierarchyRepository tagHierarchyRepository) : base(tagHierarchyRepository)
        {
        }

        /// <summary>
        /// Must be called before ParseReportStats, because CreateRowStats reads the configuration
        /// built here.
        /// </summary>
        public void InitConfiguration(Dictionary<EditorClip, EventTag[]> availableClipsAndTheirTags)
        {
            TryInitHierarchies();
            _userTagsHierarchy ??= _allHierarchies.FirstOrDefault(h => h.Name == Pelberia.Editor.ViewModel.Dialogs.TagsWithStorageSelectionTabViewModel.UserTagsHierarchyName);
            var comparer = new DistinctTagComparer(_allHierarchies);

            // initialize the configuration with the set of user tags in the available clips
            var list = new List<TagHierarchyAndTextReportStat>();
            // Tags are deduplicated with a hierarchy-aware comparer and sorted in natural order,
            // so "Tag 2" comes before "Tag 10".
            foreach (var tag in availableClipsAndTheirTags.SelectMany(p => p.Value).Where(t => t.TagHierarchyId == _userTagsHierarchy.Id).DistinctBy(t => t, comparer).OrderBy(t => t.Text, NaturalStringComparer.Instance))
            {
                // assuming match layers are not allowed for user tags:
                list.Add(new TagHierarchyAndTextReportStat(tag.Text, _userTagsHierarchy.Id));
            }

            _rowStatsConfiguration = list.ToArray();
        }

        protected override ReportStat[] CreateRowStats()
        {
            // Each row gets its own clones, so the counts in one row never leak into another row.
            var rowStats = _rowStatsConfiguration.Select(rs => rs.Clone()).ToArray();
            return rowStats;
        }
    }
}
