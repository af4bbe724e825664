/*
 * Builds a timeline layout in which each team gets three extra child rows, for play type, offense
 * category and defense, each holding one incident per clip that has a tag in the matching
 * hierarchy. The base class's stat rows follow them. Clips without a team get matching no-team
 * rows, which are created while the stat rows are built. Each row is fetched by type, team name
 * and team type before a new one is made, and the index overrides keep the blocks in a fixed
 * order: offense category on top, then defense, then play type. Ordinary tag rows for a team are
 * placed above all three blocks. Print export adds player tags to the base output for clips whose
 * team appears among the selected team incidents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Collections;
using Pelberia.Client.Controls.Tagging;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Data;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels.Timeline;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using Avalonia.Interactivity;
using JetBrains.Annotations;
using Pelberia.Asset.ExternalAssetService.Models;
using Pelberia.Client.Controls.Slider;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Controls.TextOverlay;
using Pelberia.Client.Controls.TextOverlay.Serialization;
using Pelberia.Client.Data.Extensions;
using Pelberia.Client.Import;
using Pelberia.Client.Media.Sync;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.ViewModel.Common;
using DynamicData;
using Pelberia.Client.Controls.Avalonia;
using Pelberia.Client.Media.Core;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.ViewModel;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline;
using System.Composition;
using Newtonsoft.Json;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.ViewModel.ViewModel.Media;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.Perspectives
{
    internal class ClassicHierarchyTimelineBridgeAssistant : HierarchyTimelineBridgeAssistantBase
    {
        /// <summary>
        /// Overrides the base flag to true, in line with this layout building offense category and
        /// defense rows alongside the play type rows.
        /// </summary>
        protected override bool IncludeOffenseDefenseTags => true;

        /// <summary>
        /// Holds no state of its own. The hierarchy id sets, the timeline and the row helpers used
        /// below all come from the base class.
        /// </summary>
        public ClassicHierarchyTimelineBridgeAssistant(ITagHierarchyRepository tagHierarchyRepository, CreateIncidentViewModelDelegate createIncident)
            : base(tagHierarchyRepository, createIncident)
        {
        }

        #region AddRows

        /// <summary>
        /// Adds the play type, offense category and defense rows for a team, followed by the stat rows.
        /// </summary>
        protected override List<CustomerClipIncidentViewModel> AddRowsWithTeam(EventTag teamTag, CustomerClipRowBaseViewModel[] taggedClips, Func<EventTag, bool> tagsSelector, EventTag[] teamTags, CustomerClipRowBaseViewModel[] scopedTeamClips, List<EventTag> scopedTags, CustomerClipRowBaseViewModel[] nonPlayerClips, AppliedTimelineFilters filters, TimelineTeamType teamType)
        {
            // Collects the incidents for the three block rows and then the stat rows, in that
            // order, and returns them to the caller.
            var directIncidents = new List<CustomerClipIncidentViewModel>();
            // Tags for the stat rows, with player-hierarchy tags and this team's tags removed.
            // Except also drops repeated tags, so each remaining tag is handed on once.
            var nonPlayerTags = scopedTags.Where(t => !_playerHierarchies.Contains(t.TagHierarchyId)).Except(teamTags).ToList();

            // For the rows we want to add for teams and players we will remove the player tags from the tags. As we want
            // to in the first row show type under the team even if the type has a shortname different than the team,
            // otherwise if the type has the same name as the team it will be added to the player row instead. Second we
            // want to be able to move a row while having player tags as well as tag type tags. Which would mean we would
            // get a row where the top might have some clips under top tag but not other tag, same goes for the bottom
            // row.

            // Create Play type row
            if (scopedTags.Any(t => _playTypeHierarchies.Contains(t.TagHierarchyId)))
            {
                // Keeps the team's clips that pass the include test for this team, limited to tags
                // from the play type hierarchies. When teamTag is null, the team text passed is
                // null.
                var playTypeClipsForTeam = scopedTeamClips.Where(c => c.GetIsClipIncluded(teamTag?.Text, _teamHierarchies, null, _playerHierarchies, true, t => _playTypeHierarchies.Contains(t.TagHierarchyId))).ToList();

                // The row is only fetched or created when at least one clip matches, so having a
                // play type tag in scope is not enough to produce an empty row.
                if (playTypeClipsForTeam.Count > 0)
                {
                    var playTypeRow = GetCreateTeamPlayTypeTimelineRow(teamTag, teamType);

                    if (playTypeRow != null)
                    {
                        foreach (var clip in playTypeClipsForTeam)
                        {
                            // Each matching clip gets its own incident on the play type row.
                            directIncidents.Add(GetCreateIncident(clip, playTypeRow));
                        }
                    }
                }
            }

            // Create Offense category row
            if (scopedTags.Any(t => _offenseCategoryHierarchies.Contains(t.TagHierarchyId)))
            {
                // Uses the same include test as the play type block, limited this time to offense
                // category hierarchy tags.
                var categoryClipsForTeam = scopedTeamClips.Where(c => c.GetIsClipIncluded(teamTag?.Text, _teamHierarchies, null, _playerHierarchies, true, t => _offenseCategoryHierarchies.Contains(t.TagHierarchyId))).ToList();

                if (categoryClipsForTeam.Count > 0)
                {
                    var categoryRow = GetCreateTeamOffenseCategoryTimelineRow(teamTag, teamType);

                    if (categoryRow != null)
                    {
                        foreach (var clip in categoryClipsForTeam)
                        {
                            directIncidents.Add(GetCreateIncident(clip, categoryRow));
                        }
                    }
                }
            }

            // Create Defense play type row
            if (scopedTags.Any(t => t.TagHierarchyId == _defenseHierarchyId))
            {
                // Defense is one hierarchy id rather than a set, so the test is equality instead
                // of Contains.
                var defenseClipsForTeam = scopedTeamClips.Where(c => c.GetIsClipIncluded(teamTag?.Text, _teamHierarchies, null, _playerHierarchies, true, t => t.TagHierarchyId == _defenseHierarchyId)).ToList();

                if (defenseClipsForTeam.Count > 0)
                {
                    var defenseRow = GetCreateTeamDefenseTimelineRow(teamTag, teamType);

                    if (defenseRow != null)
                    {
                        foreach (var clip in defenseClipsForTeam)
                        {
                            directIncidents.Add(GetCreateIncident(clip, defenseRow));
                        }
                    }
                }
            }

            // Stat rows only see nonPlayerTags, so team and player tags get no stat row here. The
            // player tag argument is null, because these rows hang under the team rather than
            // under a player.
            directIncidents.AddRange(AddStatRows(scopedTeamClips, nonPlayerTags, tagsSelector, teamType, teamTag, null));

            return directIncidents;
        }

        protected override List<CustomerClipIncidentViewModel> AddRowsWithoutTeam(CustomerClipRowBaseViewModel[] clipsWithMissingTeam, Func<EventTag, bool> tagsSelector, List<EventTag> tagsWithoutTeam, AppliedTimelineFilters filters, TimelineTeamType teamType)
        {
            // The base builds the default rows for clips lacking a team. Stat rows for the same
            // clips and tags are then appended after them.
            var defaultIncidents = base.AddRowsWithoutTeam(clipsWithMissingTeam, tagsSelector, tagsWithoutTeam, filters, teamType);

            defaultIncidents.AddRange(AddStatRows(clipsWithMissingTeam, tagsWithoutTeam, tagsSelector, teamType));

            return defaultIncidents;
        }

        #endregion AddRows

        #region GetCreateRows

        /// <summary>
        /// Get or create the row for a specific team, if no team is specified it will be for clips witout team.
        /// </summary>
        /// <param name="teamTag">The team tag to search for the timeline row from.</param>
        /// <returns>THe row created.</returns>
        protected RowViewModel GetCreateTeamPlayTypeTimelineRow(EventTag teamTag, TimelineTeamType teamType)
        {
            // A null team tag selects the no-team variant of the row, which is placed at root
            // level.
            if (teamTag == null)
            {
                // teamTag is null in this branch, so the lookup matches a no-team row whose
                // TeamName is null. Team type is not compared, so the first such row is reused for
                // any teamType.
                var noTeamRow = _timeline.Rows.OfType<TeamPlayTypesNoTeamRowViewModel>().FirstOrDefault(k => k.TeamName == teamTag?.Text);

                if (noTeamRow == null)
                {
                    noTeamRow = new TeamPlayTypesNoTeamRowViewModel(_playTypeHierarchies, teamType);
                    // Unlike the other no-team rows, this call passes no tag or team tag arguments
                    // to AddNewRow.
                    AddNewRow(noTeamRow, teamType);
                }

                return noTeamRow;
            }

            // Rows are matched on both team name and team type, so each name and type pair has at
            // most one play type row.
            var existingRow = _timeline.Rows.OfType<TeamPlayTypesRowViewModel>().FirstOrDefault(r => r.TeamName == teamTag.Text && r.TeamType == teamType);

            if (existingRow != null)
            {
                return existingRow;
            }

            var newRow = new TeamPlayTypesRowViewModel(teamTag.Text, _playTypeHierarchies, teamType);
            AddNewRow(newRow, teamType, null, teamTag);
            return newRow;
        }

        /// <summary>
        /// Follows the same get-or-create pattern as the play type row, but builds defense rows
        /// keyed by the single defense hierarchy id.
        /// </summary>
        protected RowViewModel GetCreateTeamDefenseTimelineRow(EventTag teamTag, TimelineTeamType teamType)
        {
            if (teamTag == null)
            {
                // teamTag is null here, so this finds the no-team defense row with a null
                // TeamName, whatever its team type.
                var noTeamRow = _timeline.Rows.OfType<TeamDefenseNoTeamRowViewModel>().FirstOrDefault(k => k.TeamName == teamTag?.Text);

                if (noTeamRow == null)
                {
                    noTeamRow = new TeamDefenseNoTeamRowViewModel(_defenseHierarchyId, teamType);
                    AddNewRow(noTeamRow, teamType, null, teamTag);
                }

                return noTeamRow;
            }

            var existingRow = _timeline.Rows.OfType<TeamDefenseRowViewModel>().FirstOrDefault(r => r.TeamName == teamTag.Text && r.TeamType == teamType);

            if (existingRow != null)
            {
                return existingRow;
            }

            var newRow = new TeamDefenseRowViewModel(teamTag.Text, _defenseHierarchyId, teamType);
            AddNewRow(newRow, teamType, null, teamTag);
            return newRow;
        }

        /// <summary>
        /// Follows the same get-or-create pattern, building offense category rows from the offense
        /// category hierarchy set.
        /// </summary>
        protected RowViewModel GetCreateTeamOffenseCategoryTimelineRow(EventTag teamTag, TimelineTeamType teamType)
        {
            if (teamTag == null)
            {
                // The lookup does not check team type, as with the other no-team rows.
                var noTeamRow = _timeline.Rows.OfType<TeamOffenseCategoryNoTeamRowViewModel>().FirstOrDefault(k => k.TeamName == teamTag?.Text);

                if (noTeamRow == null)
                {
                    noTeamRow = new TeamOffenseCategoryNoTeamRowViewModel(_offenseCategoryHierarchies, teamType);
                    AddNewRow(noTeamRow, teamType, null, teamTag);
                }

                return noTeamRow;
            }
            var existingRow = _timeline.Rows.OfType<TeamOffenseCategoryRowViewModel>().FirstOrDefault(r => r.TeamName == teamTag.Text && r.TeamType == teamType);

            if (existingRow != null)
            {
                return existingRow;
            }

            var newRow = new TeamOffenseCategoryRowViewModel(teamTag.Text, _offenseCategoryHierarchies, teamType);
            AddNewRow(newRow, teamType, null, teamTag);
            return newRow;
        }

        #endregion GetCreateRows


        #region GetIndex

        /// <summary>
        /// Gives the insert position for the three block row types and their no-team forms. Each
        /// block is inserted at the index of the block that must sit below it, which pushes that
        /// block down. Any other row type falls through to the base.
        /// </summary>
        protected override int GetNewRowIndex(RowViewModel row, TimelineTeamType teamType, EventTag tag = null, EventTag teamTag = null, EventTag playerTag = null)
        {
            if (row is TeamOffenseCategoryRowViewModel)
            {
                // GetTeamRow returns the team's own row, even though the variable is named
                // playCategoryRow. The blocks are looked up among its direct children.
                var playCategoryRow = GetTeamRow(teamTag?.Text, teamType);
                var defenseRow = _timeline.GetDirectChildRows(playCategoryRow).OfType<TeamDefenseRowViewModel>().FirstOrDefault();

                if (defenseRow != null)
                {
                    // Inserting at the defense row's index puts offense category directly above
                    // defense.
                    return _timeline.Rows.IndexOf(defenseRow);
                }

                var playTypeRow = _timeline.GetDirectChildRows(playCategoryRow).OfType<TeamPlayTypesRowViewModel>().FirstOrDefault();

                if (playTypeRow == null)
                {
                    // With neither a defense nor a play type block present, the row goes just
                    // after the team row's last child.
                    return GetIndexOfLastChildRow(playCategoryRow) + 1;
                }

                // With no defense block, offense category goes directly above play type. Worked
                // case: AddRowsWithTeam creates play type first, at the end of the team, then
                // offense category at play type's index, then defense at play type's index. The
                // result is offense category, defense, play type.
                return _timeline.Rows.IndexOf(playTypeRow);
            }

            if (row is TeamDefenseRowViewModel)
            {
                var defenseRow = GetTeamRow(teamTag?.Text, teamType);
                var playTypeRow = _timeline.GetDirectChildRows(defenseRow).OfType<TeamPlayTypesRowViewModel>().FirstOrDefault();

                if (playTypeRow == null)
                {
                    // With no play type block yet, defense is appended after the team's last
                    // child.
                    return GetIndexOfLastChildRow(defenseRow) + 1;
                }

                return _timeline.Rows.IndexOf(playTypeRow);
            }

            if (row is TeamPlayTypesRowViewModel)
            {
                var playTypeRow = GetTeamRow(teamTag?.Text, teamType);

                // Play type always goes after the team's last child, which is why it ends up as
                // the bottom block.
                return GetIndexOfLastChildRow(playTypeRow) + 1;
            }

            if (row is TeamPlayTypesNoTeamRowViewModel)
            {
                // The no-team play type row takes the base's position for rows without a team.
                return GetIndexOfNewRowWithoutTeam();
            }

            if (row is TeamOffenseCategoryNoTeamRowViewModel)
            {
                // No-team blocks live among root rows, so they are searched there rather than
                // under a team row. The order mirrors the team case: before defense, else before
                // play type.
                var defenseRow = _timeline.GetRootRows().OfType<TeamDefenseNoTeamRowViewModel>().FirstOrDefault();

                if (defenseRow != null)
                {
                    return _timeline.Rows.IndexOf(defenseRow);
                }

                var playTypeRow = _timeline.GetRootRows().OfType<TeamPlayTypesNoTeamRowViewModel>().FirstOrDefault();

                if (playTypeRow == null)
                {
                    return GetIndexOfNewRowWithoutTeam();
                }

                return _timeline.Rows.IndexOf(playTypeRow);
            }

            if (row is TeamDefenseNoTeamRowViewModel)
            {
                // The no-team defense row goes above the no-team play type row when that row
                // exists.
                var playTypeRow = _timeline.GetRootRows().OfType<TeamPlayTypesNoTeamRowViewModel>().FirstOrDefault();

                if (playTypeRow == null)
                {
                    return GetIndexOfNewRowWithoutTeam();
                }

                return _timeline.Rows.IndexOf(playTypeRow);
            }

            return base.GetNewRowIndex(row, teamType, tag, teamTag, playerTag);
        }

        /// <summary>
        /// Extends the base stat-row result by adding the three no-team block rows and their
        /// incidents. This happens only when no team tag is given and at least one clip matches
        /// each block.
        /// </summary>
        protected override (List<RowViewModel> rowsToAdd, List<CustomerClipIncidentViewModel> incidentsToAdd) TryAddExtraRowsForStatRows(IEnumerable<CustomerClipRowBaseViewModel> clips, IEnumerable<EventTag> tags, Func<EventTag, bool> tagSelector, TimelineTeamType teamType, EventTag teamTag = null,
            EventTag playerTag = null)
        {
            // The base tuple's lists are appended to and returned, so the caller receives base
            // rows first and then these extras.
            var defaultValue = base.TryAddExtraRowsForStatRows(clips, tags, tagSelector, teamType, teamTag, playerTag);
            var needsRow = teamTag == null;
            List<CustomerClipRowBaseViewModel> clipsWithNoTeam = null;

            if (needsRow)
            {
                // Keeps clips that pass the non-sport-tag include test with a play type tag that
                // also satisfies tagSelector.
                clipsWithNoTeam = clips.Where(c => c.GetIsClipIncludedByNonSportTags(null, _teamHierarchies, null, _playerHierarchies, null, null, t => _playTypeHierarchies.Contains(t.TagHierarchyId) && tagSelector(t))).ToList();
                needsRow = clipsWithNoTeam.Count > 0;
            }

            if (needsRow)
            {
                // The row is listed in rowsToAdd whether it was already on the timeline or newly
                // created.
                var row = GetCreateTeamPlayTypeTimelineRow(null, teamType);

                defaultValue.rowsToAdd.Add(row);

                foreach (var clip in clipsWithNoTeam)
                {
                    defaultValue.incidentsToAdd.Add(GetCreateIncident(clip, row));
                }
            }

            // needsRow is reset because the offense category check is independent of the play type
            // result.
            needsRow = teamTag == null;
            List<CustomerClipRowBaseViewModel> clipsOffenseWithNoTeam = null;

            if (needsRow)
            {
                // Same test as above, using the offense category hierarchies instead of play type.
                clipsOffenseWithNoTeam = clips.Where(c => c.GetIsClipIncludedByNonSportTags(null, _teamHierarchies, null, _playerHierarchies, null, null, t => _offenseCategoryHierarchies.Contains(t.TagHierarchyId) && tagSelector(t))).ToList();
                needsRow = clipsOffenseWithNoTeam.Count > 0;
            }

            if (needsRow)
            {
                var row = GetCreateTeamOffenseCategoryTimelineRow(null, teamType);

                defaultValue.rowsToAdd.Add(row);

                foreach (var clip in clipsOffenseWithNoTeam)
                {
                    defaultValue.incidentsToAdd.Add(GetCreateIncident(clip, row));
                }
            }

            // Reset again for the defense block. Its creation order is play type, offense
            // category, defense, matching AddRowsWithTeam.
            needsRow = teamTag == null;
            List<CustomerClipRowBaseViewModel> clipsDefenceWithNoTeam = null;

            if (needsRow)
            {
                // Defense matching compares the single defense hierarchy id and still requires
                // tagSelector to accept the tag.
                clipsDefenceWithNoTeam = clips.Where(c => c.GetIsClipIncludedByNonSportTags(null, _teamHierarchies, null, _playerHierarchies, null, null, t => t.TagHierarchyId == _defenseHierarchyId && tagSelector(t))).ToList();
                needsRow = clipsDefenceWithNoTeam.Count > 0;
            }

            if (needsRow)
            {
                var row = GetCreateTeamDefenseTimelineRow(null, teamType);

                defaultValue.rowsToAdd.Add(row);

                foreach (var clip in clipsDefenceWithNoTeam)
                {
                    defaultValue.incidentsToAdd.Add(GetCreateIncident(clip, row));
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Team tag definition rows keep the base placement. All other rows for a team without a
        /// player are placed relative to that team's three block rows.
        /// </summary>
        protected override int GetIndexForNewRowWithTeamWithoutPlayer(RowViewModel row, EventTag teamTag, TimelineTeamType teamType, EventTag tag = null)
        {
            if (row is TeamTagDefinitionRowViewModel)
            {
                return base.GetIndexForNewRowWithTeamWithoutPlayer(row, teamTag, teamType, tag);
            }

            var teamRow = GetTeamRow(teamTag?.Text, teamType);
            // Each block is looked up among the team row's direct children, and any of them may be
            // null if it has not been created.
            var playTypeRow = _timeline.GetDirectChildRows(teamRow).OfType<TeamPlayTypesRowViewModel>().FirstOrDefault();
            var offenseCategoryRow = _timeline.GetDirectChildRows(teamRow).OfType<TeamOffenseCategoryRowViewModel>().FirstOrDefault();
            var defenseRow = _timeline.GetDirectChildRows(teamRow).OfType<TeamDefenseRowViewModel>().FirstOrDefault();

            return GetNewRowIndexInsideTeamRow(row, tag, teamRow, playTypeRow, offenseCategoryRow, defenseRow);
        }

        /// <summary>
        /// For rows without a team, the root no-team blocks play the role of the team's blocks, and
        /// the team row passed on is null.
        /// </summary>
        protected override int GetIndexForNewRowWithoutTeamAndWithoutPlayer(RowViewModel row, EventTag tag = null)
        {
            var playTypeRow = _timeline.GetRootRows().OfType<TeamPlayTypesNoTeamRowViewModel>().FirstOrDefault();
            var playOffenseRow = _timeline.GetRootRows().OfType<TeamOffenseCategoryNoTeamRowViewModel>().FirstOrDefault();
            var playDefenseRow = _timeline.GetRootRows().OfType<TeamDefenseNoTeamRowViewModel>().FirstOrDefault();

            return GetNewRowIndexInsideTeamRow(row, tag, null, playTypeRow, playOffenseRow, playDefenseRow);
        }

        /// <summary>
        /// Tag definition and user tag rows whose tag belongs to the play type, offense category or
        /// defense hierarchies are indented one level deeper. That indent places them visually
        /// under their block row.
        /// </summary>
        protected override RowViewModel CreateTimelineRowInternal(EventTag tag, TimelineTeamType teamType, EventTag teamTag = null, EventTag playerTag = null)
        {
            var row = base.CreateTimelineRowInternal(tag, teamType, teamTag, playerTag);

            if (row is TagDefinitionRowViewModel || row is UserTagRowViewModel)
            {
                if (_playTypeHierarchies.Contains(tag.TagHierarchyId) || _offenseCategoryHierarchies.Contains(tag.TagHierarchyId) || tag.TagHierarchyId == _defenseHierarchyId)
                {
                    row.Level += 1;
                }
            }

            return row;
        }

        /// <summary>
        /// For tags in a block hierarchy, the parent is resolved starting from that block row.
        /// Hierarchy-ordered rows then use the ordered index, and other rows go right after the
        /// parent's last child. All other tags are resolved from the team row.
        /// </summary>
        private int GetNewRowIndexInsideTeamRow(RowViewModel row, EventTag tag, RowViewModel teamRow, RowViewModel playTypeRow, RowViewModel offenseCategoryRow, RowViewModel defenseRow)
        {
            RowViewModel parent = null;

            if (_playTypeHierarchies.Contains(tag.TagHierarchyId))
            {
                // playTypeRow may be null here, and whatever TryGetParentOfTagDefinition returns
                // for it becomes the parent used for the index.
                parent = TryGetParentOfTagDefinition(playTypeRow, row, tag);

                if (row is IHierarchicalTagOrderedRow hRow)
                {
                    return GetIndexForNewHierarchicalTagOrderedRow(parent, hRow);
                }

                return GetIndexOfLastChildRow(parent) + 1;
            }

            if (_offenseCategoryHierarchies.Contains(tag.TagHierarchyId))
            {
                parent = TryGetParentOfTagDefinition(offenseCategoryRow, row, tag);

                if (row is IHierarchicalTagOrderedRow hRow)
                {
                    return GetIndexForNewHierarchicalTagOrderedRow(parent, hRow);
                }

                return GetIndexOfLastChildRow(parent) + 1;
            }

            if (tag.TagHierarchyId == _defenseHierarchyId)
            {
                parent = TryGetParentOfTagDefinition(defenseRow, row, tag);

                if (row is IHierarchicalTagOrderedRow hRow)
                {
                    return GetIndexForNewHierarchicalTagOrderedRow(parent, hRow);
                }

                return GetIndexOfLastChildRow(parent) + 1;
            }

            // Tags outside the three block hierarchies are placed relative to the team row, or
            // relative to null when there is no team.
            parent = TryGetParentOfTagDefinition(teamRow, row, tag);

            if (row is IHierarchicalTagOrderedRow hierarchicalTagOrderedRow)
            {
                return GetIndexForNewHierarchicalTagOrderedRow(parent, hierarchicalTagOrderedRow);
            }

            // Rows under the team itself, or at root when there is no parent, go above the play
            // type, defense and offense category blocks. Each block counts as its own row plus all of its
            // descendants.
            var subtraction = 0;

            // Blocks are only subtracted when the new row would sit at team level or at root. When
            // the parent is a deeper tag row, the index is simply just after that parent's last
            // child.
            if (playTypeRow != null)
            {
                if (parent is TeamTagDefinitionRowViewModel || parent == null)
                {
                    subtraction = 1 + _timeline.GetAllHierarchyChildRows(playTypeRow).Count();
                }
            }

            if (offenseCategoryRow != null)
            {
                if (parent is TeamTagDefinitionRowViewModel || parent == null)
                {
                    subtraction += 1 + _timeline.GetAllHierarchyChildRows(offenseCategoryRow).Count();
                }
            }

            if (defenseRow != null)
            {
                if (parent is TeamTagDefinitionRowViewModel || parent == null)
                {
                    subtraction += 1 + _timeline.GetAllHierarchyChildRows(defenseRow).Count();
                }
            }

            if (parent == null)
            {
                // Worked case: if the no-team position is 30 and a no-team play type block with 2
                // descendants exists (subtraction 3), the row goes at index 27, above that block.
                return GetIndexOfNewRowWithoutTeam() - subtraction;
            }

            // With a team row of last child index 20, a play type row holding 3 descendants
            // (subtraction 4) and an offense category row holding 2 (subtraction 3), this returns
            // 21 - 7 = 14. The new row therefore lands above the play type and offense category
            // blocks. A defense row's block is subtracted the same way.
            return GetIndexOfLastChildRow(parent) + 1 - subtraction;
        }

        #endregion GetIndex

        /// <summary>
        /// Gets the clips and their tags that is going to be printed to any software such as Excel or Word file
        /// </summary>
        /// <param name="selectedOnly">Only print the selected clips or all clips</param>
        /// <returns>Dictionary with all clips, with the respective order that is required for printing</returns>
        public override Dictionary<CustomerClipState, EventTag[]> GetClipsAndTheirTagsForPrint(bool selectedOnly)
        {
            // Copies the base result into lists so that player tags can be appended per clip.
            var dictionaryWithDefaulter = base.GetClipsAndTheirTagsForPrint(selectedOnly).ToDictionary(i => i.Key, i => i.Value.ToList());

            // Collects the names of teams that have a visible team incident, using only selected
            // incidents when selectedOnly is true.
            var teamTags = new HashSet<string>();

            foreach (var timelineClipIncidentViewModel in _timeline.Rows.SelectMany(r => r.Incidents.OfType<TimelineClipIncidentViewModel>()).Where(i => i.IsSelected || !selectedOnly))
            {
                // Incidents whose clip has no model cannot be keyed in the dictionary, so they are
                // skipped.
                if (timelineClipIncidentViewModel.Clip?.GetModel() == null)
                {
                    continue;
                }

                if (timelineClipIncidentViewModel.SourceTag != null && _teamHierarchies.Contains(timelineClipIncidentViewModel.SourceTag.TagHierarchyId))
                {
                    teamTags.Add(timelineClipIncidentViewModel.SourceTag.Text);
                }
            }

            // This pass walks the clips of every incident, selected or not. A clip can appear once
            // per incident, so the same clip may be visited several times.
            foreach (var clip in _timeline.Rows.SelectMany(r => r.Incidents.OfType<TimelineClipIncidentViewModel>()).Select(i => i.Clip).Where(c => c?.GetModel() != null))
            {
                foreach (var clipTag in clip.Tags)
                {
                    // Only player tags are considered for adding.
                    if (_playerHierarchies.Contains(clipTag.TagHierarchyId))
                    {
                        var addClip = false;

                        // A sport event player tag qualifies when its team text is in the
                        // collected set. Otherwise the clip qualifies if any of its non-sport tags
                        // is a team tag with a collected name.
                        if (clipTag is SportEventTag sportEventTag && _playerHierarchies.Contains(sportEventTag.TagHierarchyId) && teamTags.Contains(sportEventTag.TeamTagText))
                        {
                            addClip = true;
                        }
                        else if (clip.GetNonSportEventTags().Any(t => _teamHierarchies.Contains(t.TagHierarchyId) && teamTags.Contains(t.Text)))
                        {
                            addClip = true;
                        }

                        if (addClip)
                        {
                            // A clip the base left out is added with an empty tag list before its
                            // player tag is appended.
                            if (!dictionaryWithDefaulter.ContainsKey(clip.GetModel()))
                            {
                                dictionaryWithDefaulter.Add(clip.GetModel(), new List<EventTag>());
                            }

                            // The Contains check keeps a tag from being added twice when the same
                            // clip is visited again through another incident.
                            if (!dictionaryWithDefaulter[clip.GetModel()].Contains(clipTag))
                            {
                                dictionaryWithDefaulter[clip.GetModel()].Add(clipTag);
                            }
                        }
                    }
                }
            }

            // Distinct also removes repeats that came from the base lists, and the lists are
            // turned back into arrays for the returned dictionary.
            return dictionaryWithDefaulter.ToDictionary(k => k.Key, k => k.Value.Distinct().ToArray());
        }
    }
}
