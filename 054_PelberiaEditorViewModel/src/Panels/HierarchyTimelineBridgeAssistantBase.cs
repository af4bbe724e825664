using Serilog;
using Pelberia.Client.Controls.Tagging;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Controls;
using Pelberia.Data;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.Data.Model;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels.Timeline;
using Pelberia.Editor.ViewModel.Timeline;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.Perspectives;
using LanvaLix.Editor;
using LanvaLix.Sport;
using LanvaLix.Tagging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TagHierarchy = Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy.TagHierarchy;

namespace Pelberia.Editor.ViewModel.Panels;

internal abstract partial class HierarchyTimelineBridgeAssistantBase
{
    private readonly ITagHierarchyRepository _tagHierarchyRepository;
    protected BaseTimelineViewModel _timeline;
    private readonly CreateIncidentViewModelDelegate _createIncident;
    protected HashSet<string> _teamHierarchies;
    protected HashSet<string> _playTypeHierarchies;
    protected HashSet<string> _offenseCategoryHierarchies;
    protected string _defenseHierarchyId;
    private TagDefinition _offenseTagDefinition;
    private TagDefinition _defenseTagDefinition;
    protected HashSet<string> _playerHierarchies;
    protected HashSet<string> _possessionsHierarchies;
    protected IncidentsMap _incidentsMap;
    protected GameRef _gameData;
    protected CustomerEdit _edit;
    protected TimelineSourceEditPerspectiveBase _perspective;
    protected TagDefinition[] _allowedNonEditableFilterDefinitions = Array.Empty<TagDefinition>();

    public IEnumerable<TagHierarchy> TagHierarchy { get; private set; }

    protected abstract List<CustomerClipIncidentViewModel> AddRowsWithTeam(EventTag teamTag,
        CustomerClipRowBaseViewModel[] taggedClips, Func<EventTag, bool> tagsSelector, EventTag[] teamTags,
        CustomerClipRowBaseViewModel[] scopedTeamClips, List<EventTag> scopedTags,
        CustomerClipRowBaseViewModel[] nonPlayerClips, AppliedTimelineFilters filters, TimelineTeamType teamType);

    protected virtual bool IncludeOffenseDefenseTags => false;

    public HierarchyTimelineBridgeAssistantBase(ITagHierarchyRepository tagHierarchyRepository,
        CreateIncidentViewModelDelegate createIncident)
    {
        this._tagHierarchyRepository = tagHierarchyRepository ?? throw new ArgumentNullException(nameof(tagHierarchyRepository));
        this._createIncident = createIncident;
    }

    public virtual async Task Init(BaseTimelineViewModel timeline, GameRef gameData, CustomerEdit edit, TimelineSourceEditPerspectiveBase perspective)
    {
        _timeline = timeline ?? throw new ArgumentException("Timeline view model must be initialized for this action");
        _gameData = gameData;
        _edit = edit;
        _perspective = perspective;
        await LoadHierarchy();
    }

    /// <summary>
    /// Reads the hierarchies once per Init: the hierarchy ids by their part (team, player, play
    /// type, offense category, defense, possession) and the offense/defense definitions of the
    /// possession hierarchy, and starts an empty incidents map.
    /// </summary>
    private Task LoadHierarchy()
    {
        var hierarchies = _tagHierarchyRepository.Get().ToArray();
        TagHierarchy = hierarchies;
        _teamHierarchies = hierarchies.GetTeamHierarchies().Select(h => h.Id).ToHashSet();
        _playerHierarchies = hierarchies.GetPlayerHierarchies().Select(h => h.Id).ToHashSet();
        _playTypeHierarchies = hierarchies.GetPlayTypesHierarchies().Select(h => h.Id).ToHashSet();
        _offenseCategoryHierarchies = hierarchies.GetOffenseCategoryHierarchies().Select(h => h.Id).ToHashSet();
        _possessionsHierarchies = hierarchies.GetPossessionHierarchies().Select(h => h.Id).ToHashSet();
        _defenseHierarchyId = hierarchies.FirstOrDefault(h => h.Name == TaggingCanvasHierarchyUpdater.DefenseHierarchyName)?.Id;
        var possessionDefinitions = hierarchies.GetPossessionHierarchies().SelectMany(h => h.Tags.Flatten()).ToArray();
        _offenseTagDefinition = possessionDefinitions.FirstOrDefault(d => d.Name == TaggingCanvasHierarchyUpdater.OffenseTagDefinitionKey);
        _defenseTagDefinition = possessionDefinitions.FirstOrDefault(d => d.Name == TaggingCanvasHierarchyUpdater.DefenseTagDefinitionKey);
        _incidentsMap = new IncidentsMap();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Lays the clips out in rows: per team, then the tags without a team, then (unfiltered) the
    /// clips that show no tag on the untagged row.
    /// </summary>
    public virtual IEnumerable<CustomerClipIncidentViewModel> AddHierarchyRows(IEnumerable<CustomerClipRowBaseViewModel> clips, AppliedTimelineFilters filters)
    {
        var tagsSelector = new HierarchyTimelineBridgeAssistantTagSelector(_perspective, filters, _allowedNonEditableFilterDefinitions);
        var allClips = clips.ToArray();
        var taggedClips = allClips.Where(c => c.Tags.Any(tagsSelector.GetIsTagIncluded)).ToArray();
        var teamTags = taggedClips.SelectMany(c => c.Tags)
            .Where(t => _teamHierarchies.Contains(t.TagHierarchyId) && tagsSelector.GetIsTagIncluded(t))
            .Distinct(EventTagComparer.Instance)
            .ToArray();
        var incidents = new List<CustomerClipIncidentViewModel>();
        foreach (var teamTag in teamTags)
        {
            incidents.AddRange(AddTeamRows(teamTag, taggedClips, tagsSelector, teamTags, TimelineTeamType.Regular));
        }

        incidents.AddRange(SetupDataAndAddRowsWithoutTeam(taggedClips, tagsSelector, filters, TimelineTeamType.Regular));
        if (!filters.IsFiltered)
        {
            incidents.AddRange(PopulateP1TaggedClips(allClips.Except(taggedClips), null, TimelineTeamType.Regular));
        }

        return incidents;
    }

    /// <summary>
    /// A new row for the tag: a definition row where the tag's hierarchy defines it (one level per
    /// definition level), a user tag row for a user tag with a node, else a row by hierarchy and text.
    /// </summary>
    protected virtual RowViewModel CreateTimelineRowInternal(EventTag tag, TimelineTeamType teamType, EventTag teamTag = null, EventTag playerTag = null)
    {
        var definition = GetTagDescriptor(tag).Definition;
        var orderIndex = definition?.TimelineIndex ?? 0;
        if (tag.IsUserTag)
        {
            return string.IsNullOrEmpty(tag.NodeId)
                ? new OtherTagRowViewModel(tag, orderIndex, teamType, teamTag, playerTag)
                : new UserTagRowViewModel(tag, orderIndex, teamType, teamTag, playerTag);
        }

        if (definition == null)
        {
            return new OtherTagRowViewModel(tag, orderIndex, teamType, teamTag, playerTag);
        }

        var row = new TagDefinitionRowViewModel(definition, orderIndex, teamType, teamTag, playerTag);
        row.Level += definition.Level;
        return row;
    }

    protected List<CustomerClipIncidentViewModel> AddTeamRows(EventTag teamTag,
        CustomerClipRowBaseViewModel[] taggedClips, HierarchyTimelineBridgeAssistantTagSelector tagsSelector, EventTag[] teamTags, TimelineTeamType teamType)
    {
        var incidents = new List<CustomerClipIncidentViewModel>();
        string offDefTagDefId = null;
        // The default TimelineTeamType means no offense/defense split; offDefTagDefId then stays
        // null and the possession check does not restrict clips.
        if (teamType != default(TimelineTeamType))
        {
            offDefTagDefId = teamType == TimelineTeamType.Offense ? _offenseTagDefinition.Id : _defenseTagDefinition.Id;
        }

        // Sport tags may keep the team name only in TeamTagText, so that is the fallback when Text
        // is null.
        string teamText = teamTag.Text ?? (teamTag as SportEventTag)?.TeamTagText;

        var teamClips = taggedClips
            .Where(c => c.GetIsClipIncludedWithPossession(teamText, _teamHierarchies, null, _playerHierarchies,
                offDefTagDefId, teamType.GetPossessionType(), true, tagsSelector.GetIsTagIncluded))
            .Distinct()
            .ToArray();
        
        //Apply filter on row creation:
        
        var filters = tagsSelector.Filters;
        // When the team itself is one of the filter tags, the team has already been applied at
        // clip level through GetIsClipIncludedWithPossession, so only the remaining tags may still
        // filter the child rows.
        if (filters.IsFilteredByTags && filters.Tags.Contains(teamText))
        {
            //Apply filter only at the rows of the other tags.
            //(When applying filter at the team already at clip level we already filtered the team)
            switch (filters.MainFilterModel.FilterOperatorOption)
            {
                // With Or, matching the team is already enough, so every child tag under this team
                // is kept.
                case FilterOperatorOption.Or:
                    tagsSelector = new HierarchyTimelineBridgeAssistantTagSelector(tagsSelector.Perspective, AppliedTimelineFilters.Empty, tagsSelector.AllowedNonEditableTagDefinitions);
                    break;
                // With And, every other selection must still match; only the team's own selection
                // is dropped, compared by its value's string form against the team text.
                case FilterOperatorOption.And:
                    //Create a new filter model that removes the team tag.
                    var filterModel = filters.MainFilterModel with{
                        Selections = filters.MainFilterModel.Selections.Where(x => x.Value?.ToString() != teamText).ToArray()
                    };
                    //Recreate Filters with the new filter model
                    var newFilters = filters with{ MainFilterModel = filterModel };
                    //Create a newTagSelector with the new filters
                    tagsSelector = new HierarchyTimelineBridgeAssistantTagSelector(tagsSelector.Perspective, newFilters, tagsSelector.AllowedNonEditableTagDefinitions);
                    break;
                // Any new operator value throws here, so it must be handled in this switch before
                // it is used.
                default:
                    throw new ArgumentOutOfRangeException($"Unhandled {filters.MainFilterModel.FilterOperatorOption}");
            }
        }

        var sportTags = teamClips.SelectMany(c => c.GetSportEventTags())
            .Where(t => t.FilterSportTag(teamText, null, _playerHierarchies, true, null,
                null, tagsSelector.GetIsTagIncluded, teamType.GetPossessionType()));

        var nonSportTagsWithoutTeam = teamClips
            .Where(c => c.GetIsClipIncludedByNonSportTags(teamText, _teamHierarchies, null, _playerHierarchies,
                offDefTagDefId))
            .SelectMany(c => c.GetNonSportEventTags().Where(tagsSelector.GetIsTagIncluded));

        // The team tags are removed so that a team does not also show up as a stat row under
        // itself.
        var scopedTags = sportTags.Concat(nonSportTagsWithoutTeam).Except(teamTags, EventTagComparer.Instance).ToList();
        var nonPlayerClips = teamClips.Where(k => k.GetClipHasMissingPlayer(_playerHierarchies, _teamHierarchies) &&
                                                    k.GetIsClipIncluded(teamText, _teamHierarchies, null,
                                                        _playerHierarchies, true, offDefTagDefId: offDefTagDefId))
            .ToArray();

        // An empty list is returned only when a filter is active and nothing matched, so no empty
        // team row appears while filtering; without a filter the team row is always created.
        if (tagsSelector.Filters.IsFiltered && scopedTags.Count == 0 && teamClips.Length == 0)
        {
            // Clips don't match filters.
            return incidents;
        }

        var teamRow = GetCreateTeamTimelineRow(teamTag, teamType);
        // The team's own tag on the clip is the incident's source tag; when the clip carries no
        // team tag from a team hierarchy it is null.
        incidents.AddRange(teamClips.Select(c => GetCreateIncident(c, teamRow, c.Tags.FirstOrDefault(t => t.Text == teamText && _teamHierarchies.Contains(t.TagHierarchyId)))));
        incidents.AddRange(AddRowsWithTeam(teamTag, taggedClips, tagsSelector.GetIsTagIncluded, teamTags, teamClips,
            scopedTags, nonPlayerClips, tagsSelector.Filters, teamType));
        return incidents;
    }

    public HierarchyTimelineBridgeAssistantTagSelector GetTagSelectorForCurrentPerspectiveWithoutFilter()
    {
        return new HierarchyTimelineBridgeAssistantTagSelector(_perspective, AppliedTimelineFilters.Empty, _allowedNonEditableFilterDefinitions);
    }

    /// <summary>
    /// Remember the collapsed state of the rows that differ from the default.
    /// (these are the collapsed rows due user interaction)
    /// If timeline is saved (e.g. anonymization), the current collapsed state of the timeline is written to the customer edit.
    /// Remembering the collapsed state here ensures, that this is not overwritten by default state during a filter operation.
    /// </summary>
    public void StoreCollapsedRowIds()
    {
        var dict = new Dictionary<string, bool>();
        // Only rows differing from their default are stored; rows at default need no entry because
        // InitializeRow falls back to IsCollapsedByDefault. Duplicate identities would make Add
        // throw.
        _timeline.Rows.Where(r => r.IsCollapsed != r.IsCollapsedByDefault).ForEach(r => dict.Add(r.Identity, r.IsCollapsed));
        _perspective.CollapsedRowsSnapshot = dict;
    }

    protected List<CustomerClipIncidentViewModel> SetupDataAndAddRowsWithoutTeam(CustomerClipRowBaseViewModel[] taggedClips, HierarchyTimelineBridgeAssistantTagSelector tagsSelector, AppliedTimelineFilters filters, TimelineTeamType teamType)
    {
        var clipsWithMissingTeam = taggedClips.Where(c => c.GetClipHasMissingTeam(_teamHierarchies)).ToArray();
        var sportTagsWithoutTeam = clipsWithMissingTeam.SelectMany(k =>
            k.GetSportEventTags().Where(st => !st.GetHasTeam(_teamHierarchies) && tagsSelector.GetIsTagIncluded(st)));
        var nonSportTagsWithoutTeam = clipsWithMissingTeam
            .Where(k => !k.GetNonSportTagsHasTeam(_teamHierarchies))
            .SelectMany(c => c.GetNonSportEventTags().Where(tagsSelector.GetIsTagIncluded));
        var tagsWithoutTeam = sportTagsWithoutTeam.Concat(nonSportTagsWithoutTeam).ToList();
        
        return AddRowsWithoutTeam(clipsWithMissingTeam, tagsSelector.GetIsTagIncluded, tagsWithoutTeam, filters,teamType);
    }

    protected virtual List<CustomerClipIncidentViewModel> AddRowsWithoutTeam(CustomerClipRowBaseViewModel[] clipsWithMissingTeam,
        Func<EventTag, bool> tagsSelector,
        List<EventTag> tagsWithoutTeam,
        AppliedTimelineFilters filters,
        TimelineTeamType teamType)
    {
        var result = new List<CustomerClipIncidentViewModel>();
        
        // Only clips with neither team nor player reach the stat rows here; clips with a player
        // are left to the overrides.
        CustomerClipRowBaseViewModel[] clipsWithMissingPlayer = clipsWithMissingTeam.Where(k => k.GetClipHasMissingPlayer(_playerHierarchies, _teamHierarchies)).ToArray();

        var sportTagsWithoutTeamWithoutPlayer = clipsWithMissingPlayer
            .SelectMany(k => k.GetSportEventTags().Where(st => !st.GetHasPlayer(_playerHierarchies) && !st.GetHasTeam(_teamHierarchies) && tagsSelector(st)));
        var nonSportTagsWithoutTeamWithoutPlayer = clipsWithMissingPlayer
            .Where(k => !k.GetNonSportTagsHasPlayer(_playerHierarchies) && !k.GetNonSportTagsHasTeam(_teamHierarchies))
            .SelectMany(c => c.GetNonSportEventTags().Where(tagsSelector));
        var tagsWithoutAnything = sportTagsWithoutTeamWithoutPlayer.Concat(nonSportTagsWithoutTeamWithoutPlayer).ToList();

        result.AddRange(AddStatRows(clipsWithMissingPlayer, tagsWithoutAnything, tagsSelector, teamType));

        // This takes clips with at least one selected tag that lacks a node or hierarchy id. Both
        // ids empty is the only case AddStatRows drops, so tags with just one id missing can land
        // in both places.
        CustomerClipRowBaseViewModel[] clipsWithAnyMissingCategoryTagAndMissingTeam = clipsWithMissingTeam.Where(
            k => k.GetModel().Data.Tags.Where(tagsSelector)
                .Any(t => string.IsNullOrEmpty(t.NodeId) || string.IsNullOrEmpty(t.TagHierarchyId))).ToArray();

        result.AddRange(AddNonHierarchyRows(clipsWithAnyMissingCategoryTagAndMissingTeam,
            clipsWithAnyMissingCategoryTagAndMissingTeam
                .SelectMany(k => k.GetModel().Data.Tags.Where(t => tagsSelector(t) &&
                                                                   (string.IsNullOrEmpty(t.NodeId) || string.IsNullOrEmpty(t.TagHierarchyId)))).ToList(), teamType));
        
        return result;
    }
    
    protected IEnumerable<EventTag> TryFilterOutOffenseDefenseTags(IEnumerable<EventTag> tags)
    {
        // Possession (offense/defense) tags are dropped unless a derived class includes them.
        if(IncludeOffenseDefenseTags) return tags;
        return tags.Where(t => !_possessionsHierarchies.Contains(t.TagHierarchyId));
    }
    
    /// <summary>
    /// Adds a row per tag and the incidents of the clips that carry that tag.
    /// </summary>
    protected List<CustomerClipIncidentViewModel> AddStatRows(
        IEnumerable<CustomerClipRowBaseViewModel> clips,
        IEnumerable<EventTag> tags,
        Func<EventTag, bool> tagSelector,
        TimelineTeamType teamType,
        EventTag teamTag = null,
        EventTag playerTag = null)
    {
        List<CustomerClipIncidentViewModel> incidents = new List<CustomerClipIncidentViewModel>();
        // A tag is dropped only when both NodeId and TagHierarchyId are empty; those tags go to
        // the non-hierarchy rows from AddRowsWithoutTeam.
        tags = tags.Where(t => !string.IsNullOrEmpty(t.NodeId) || !string.IsNullOrEmpty(t.TagHierarchyId));

        if (teamTag != null)
        {
            // Sport tags are kept only when their team matches the row's team, compared
            // case-insensitively; non-sport tags carry no team and always pass.
            tags = tags.Where(t => t is not SportEventTag st ||
                                   string.Compare(st.TeamTagText, teamTag.Text, StringComparison.OrdinalIgnoreCase) ==
                                   0);
        }

        // Tags hidden in the timeline are dropped, and the rest are sorted by definition level so
        // parent category rows are created before their children and exist when children look for
        // them. Tags with no definition count as level 0 and stay visible.
        tags = TryFilterOutOffenseDefenseTags(tags)
            .Distinct(EventTagComparer.Instance)
            .Select(t => GetTagDescriptor(t))
            .Where(t => t.Definition?.VisibleInTimeline ?? true)
            .OrderBy(t => t.Definition?.Level ?? 0)
            .Select(t => t.Event)
            .ToArray();


        //We try to add extra Rows for stat rows for categories that receive these statRows.
        //E.g. Shots on a Saves Categories.
        (List<RowViewModel> extraStatGroupRows, List<CustomerClipIncidentViewModel> incidentsForExtraStatRows) =
            TryAddExtraRowsForStatRows(clips, tags, tagSelector, teamType, teamTag, playerTag);
        incidents.AddRange(incidentsForExtraStatRows);

        List<CustomerClipRowBaseViewModel> addedStatClips = new();

        foreach (var tag in tags)
        {
            var clipsEnum = Array.Empty<CustomerClipRowBaseViewModel>();
            if (playerTag != null)
            {
                clipsEnum = clips.Where(c =>
                    c.GetIsClipIncluded(null, _teamHierarchies, playerTag.Text, _playerHierarchies, tag.NodeId,
                        tag.Text)).ToArray();
            }
            else if (teamTag != null)
            {
                clipsEnum = clips.Where(c =>
                    c.GetIsClipIncluded(teamTag.Text, _teamHierarchies, null, _playerHierarchies, tag.NodeId,
                        tag.Text)).ToArray();
            }
            else
            {
                clipsEnum = clips.Where(c => c.GetModel().Data.Tags.Any(t => EventTagComparer.Instance.Equals(t,tag))).ToArray();
            }

            // No row is created for a tag that matches no clip, so empty rows never appear.
            if (clipsEnum.Length == 0)
                continue;

            var tagRow = GetCreateTimelineRow(tag, teamType, teamTag, playerTag);
            var userTagCategoryRow = TryGetUserTagCategoryRow(tagRow, tag);
            // Only clips that actually landed on a stat row are passed on to
            // TryAddIncidentsForStatExtraRows.
            addedStatClips.AddRange(clipsEnum);
            foreach (var item in clipsEnum)
            {
                incidents.Add(GetCreateIncident(item, tagRow, GetIncidentSourceTag(item, teamTag,playerTag, teamType, tagRow)));

                if (userTagCategoryRow is not null)
                {
                    // A clip on a named user tag row also appears on the enclosing user tag
                    // category row. It has no source tag there, so it contributes nothing to print
                    // output from that row.
                    incidents.Add(GetCreateIncident(item, userTagCategoryRow, null));
                }
            }
        }

        //Add the second time the extra rows, if that extra stat row receives other stat rows.

        incidents.AddRange(TryAddIncidentsForStatExtraRows(addedStatClips, extraStatGroupRows, tags, teamTag, playerTag));
        return incidents;
    }

    protected EventTag GetIncidentSourceTag(CustomerClipRowBaseViewModel clip, EventTag teamTag, EventTag playerTag, TimelineTeamType teamType, RowViewModel timelineRow)
    {
        IRowViewModel rowWithmatch = timelineRow as IRowViewModel;
        if (rowWithmatch == null)
        {
            return null;
        }

        return clip.Tags.FirstOrDefault(t => rowWithmatch.IsMatch(t, teamTag, playerTag, teamType));
    }
    
    protected virtual List<CustomerClipIncidentViewModel> TryAddIncidentsForStatExtraRows(List<CustomerClipRowBaseViewModel> addedStatClips, List<RowViewModel> extraStatGroupRows, IEnumerable<EventTag> tags, EventTag teamTag = null, EventTag playerTag = null)
    {
        return new List<CustomerClipIncidentViewModel>();
    }

    protected virtual (List<RowViewModel> rowsToAdd, List<CustomerClipIncidentViewModel> incidentsToAdd) TryAddExtraRowsForStatRows(IEnumerable<CustomerClipRowBaseViewModel> clips, IEnumerable<EventTag> tags, Func<EventTag, bool> tagSelector, TimelineTeamType teamType, EventTag teamTag = null, EventTag playerTag = null)
    {
        return (new List<RowViewModel>(), new List<CustomerClipIncidentViewModel>());
    }

    private IEnumerable<CustomerClipIncidentViewModel> AddNonHierarchyRows(
        IEnumerable<CustomerClipRowBaseViewModel> clips,
        IEnumerable<EventTag> tags,
        TimelineTeamType teamType)
    {
        foreach (var tag in tags)
        {
            CustomerClipRowBaseViewModel[] clipsEnum =
                clips.Where(c => c.GetModel().Data.Tags.Any(t => EventTagComparer.Instance.Equals(t,tag)))
                    .ToArray();
            var tagRow = GetCreateTimelineRow(tag, teamType);
            foreach (var item in clipsEnum)
            {
                yield return GetCreateIncident(item, tagRow, GetIncidentSourceTag(item, null, null, teamType, tagRow));
            }
        }
    }

    /// <summary>
    /// Only real clips get untagged rows; group and slide clips are skipped. A single untagged row
    /// is shared per team text, and a null team gives a row with no team.
    /// </summary>
    private IEnumerable<CustomerClipIncidentViewModel> PopulateP1TaggedClips(IEnumerable<CustomerClipRowBaseViewModel> clips, EventTag team,
        TimelineTeamType teamType)
    {
        var _clips = clips.ToList();
        if (_clips.Count == 0)
        {
            yield break;
        }

        var p1TaggedClips = _clips.Where(x => !x.IsGroup && !x.IsSlide).ToList();
        if (p1TaggedClips.Count == 0)
        {
            yield break;
        }

        var untaggedRow = _timeline.Rows.OfType<UntaggedRowViewModel>()
            .FirstOrDefault(row => row.Team?.Text == team?.Text);

        if(untaggedRow == null)
        {
            untaggedRow = new UntaggedRowViewModel(team, teamType);
            AddNewRow(untaggedRow, teamType, teamTag: team);
        }

        foreach (var item in p1TaggedClips)
        {
            yield return GetCreateIncident(item, untaggedRow, null);
        }
    }

    private RowViewModel GetCreateTimelineRow(EventTag tag, TimelineTeamType teamType, EventTag teamTag = null, EventTag playerTag = null)
    {
        // Category rows are excluded so that a tag never matches its category's header row, which
        // shares its referral.
        var row = _timeline.Rows.OfType<IRowViewModel>()
                    .Where(r => r is not ICategoryRow)
                    .FirstOrDefault(r => r.IsMatch(tag, teamTag, playerTag, teamType)) as RowViewModel;
        if (row != null)
        {
            return row;
        }
        
        var newRow = CreateTimelineRowInternal(tag, teamType, teamTag, playerTag);

        // A user tag text of the form category plus optional name makes either the category row
        // itself (no name) or a child row one level deeper under that category row. The category
        // row is created first, so it comes before the child in the rows.
        if (newRow is IUserTagRow && UserTagPrefixedName.TryGetCategoryAndOptionalName(tag.Text, out var category, out var specificTagName))
        {
            var level = newRow.Level;
            
            if (string.IsNullOrEmpty(specificTagName))
            {
                // no special name, row is the user tag category itself
                return GetOrCreateUserTagCategoryRow(category, level, teamType, teamTag, playerTag, tag);
            }
            else
            {
                // special name for user tag
                newRow.Title = specificTagName;
                newRow.Level = (ushort)(level + 1);
                GetOrCreateUserTagCategoryRow(category, level, teamType, teamTag, playerTag, tag);
                
            }
        }
        
        // Rows that are not visible are still returned for incidents but never inserted into the
        // timeline.
        if (newRow.IsVisible)
        {
            AddNewRow(newRow, teamType, tag, teamTag, playerTag);
        }

        return newRow;
    }

    private UserTagCategoryRowViewModel GetOrCreateUserTagCategoryRow(
        string category, 
        ushort level, 
        TimelineTeamType teamType, 
        EventTag teamTag, 
        EventTag playerTag, 
        EventTag tag)
    {
        var existingRow = FindUserTagCategoryRow(category, teamType, teamTag?.Text, playerTag?.Text, _timeline.Rows);
        if(existingRow is not null)
        {
            return existingRow;
        }
    
        // The category row takes its order from the first tag that creates it; later tags in the
        // same category reuse that row and keep its order.
        var widgetOrder = TaggingExtensions.GetTimelineTagOrder(TagHierarchy, tag.TagHierarchyId,tag.NodeId,null);
        
        var row = new UserTagCategoryRowViewModel(category, level, widgetOrder, teamType, teamTag, playerTag);
        if (row.IsVisible)
        {
            AddNewRow(row, teamType, tag, teamTag, playerTag);
        }

        return row;
    }

    private static UserTagCategoryRowViewModel FindUserTagCategoryRow(
        string category, 
        TimelineTeamType teamType, 
        string teamText, 
        string playerText, 
        IEnumerable<RowViewModel> rowsToSearch)
    {
        // Category rows are unique per category name, team type, team text and player text; a
        // change to any of these creates a separate row.
        var existingRow = rowsToSearch.OfType<UserTagCategoryRowViewModel>()
            .FirstOrDefault(r => r.CategoryName == category &&
                                 r.TeamType == teamType &&
                                 r.Team?.Text == teamText &&
                                 r.Player?.Text == playerText);
        return existingRow;
    }

    private UserTagCategoryRowViewModel TryGetUserTagCategoryRow(RowViewModel row, EventTag tag)
    {
        if(row is not IUserTagRow userTagRow)
        {
            return null;
        }

        // This uses TryGetCategoryAndName, not the optional-name variant, so a bare category tag
        // returns null and is never added to its own row a second time.
        if(tag == null || !UserTagPrefixedName.TryGetCategoryAndName(tag.Text, out var category, out _))
        {
            return null;
        }
        
        return FindUserTagCategoryRow(category, userTagRow.TeamType, userTagRow.Team?.Text, userTagRow.Player?.Text, _timeline.Rows);
    }

    protected virtual TeamTagDefinitionRowViewModel GetCreateTeamTimelineRow(EventTag teamTag, TimelineTeamType teamType)
    {
        var row = GetTeamRow(teamTag?.Text, teamType);
        if (row != null)
        {
            return row;
        }

        // The home/away flags come from matching teamTag.Text exactly against the game's team full
        // names; teamTag must not be null here even though the lookup above tolerates it.
        row = new TeamTagDefinitionRowViewModel(teamTag,
            _gameData?.AwayTeam?.FullName == teamTag.Text || _gameData?.HomeTeam?.FullName == teamTag.Text
            , _gameData?.AwayTeam?.FullName == teamTag.Text, teamType);
        AddNewRow(row, teamType, teamTag: teamTag);
        return row;
    }

    /// <summary>
    /// Gets the index of the last row that exists at the tree-level one after the passed row.
    /// <para>E.g. Assume an example setup:</para>
    /// <code>
    /// 1. Team1                   // Tree-level 0
    ///     X1: Player1            // Tree-level 1
    ///     X2: Player2            // Tree-level 1
    /// 4. Team2                   
    /// </code>
    /// Example: For X1, the result would be 3 as X2 and all existing children of X2 need to be skipped.<br/>
    /// If there are no rows for the parent 0 would be returned.<br/>
    /// If there are no rows at the one level below, the index of the parent + 1 would be returned.<br/>
    /// If you would call this function with row X2, the index 4 would be returned.
    /// </summary>
    /// <param name="existingRow">Row that needs to have an existing parent.</param>
    /// <returns>Index where to insert a row that has the passed row as parent.</returns>
    protected int GetIndexOfLastChildRow(RowViewModel existingRow)
    {
        return _timeline.GetIndexOfLastChildRow(existingRow);
    }

    protected int GetIndexForNewHierarchicalTagOrderedRow(RowViewModel parentRow, IHierarchicalTagOrderedRow newRowToBeOrdered)
    {
        // For root rows the base is -1, so "base + 1" means index 0; untagged rows are always
        // placed before ordered siblings.
        var parentIndexOrMinusOne = 0;
        List<RowViewModel> rowsWithSameParent = new();
        if (parentRow != null)
        {
            parentIndexOrMinusOne = _timeline.Rows.IndexOf(parentRow);
            rowsWithSameParent = _timeline.GetDirectChildRows(parentRow).ToList();
        }
        else
        {
            rowsWithSameParent = _timeline.GetRootRows().Where(r => r is not IRootCategoryRow).ToList();
            parentIndexOrMinusOne = -1;
        }

        var hierarchicalTagOrderedRows = rowsWithSameParent.OfType<IHierarchicalTagOrderedRow>().ToList();
        // This counts untagged rows, not user tag category rows; the value is how many slots at
        // the start of the sibling block are skipped.
        var userTagCategoryRows = rowsWithSameParent.OfType<UntaggedRowViewModel>().Count();
        if (hierarchicalTagOrderedRows.Count() == 0)
        {
            //no rows that can be ordered with the row in question exist.
            return parentIndexOrMinusOne + 1 + userTagCategoryRows;
        }

        // TagOrderIndex uses natural string order, so "2" sorts before "10".
        var sortedRows = hierarchicalTagOrderedRows.Concat(new[] {newRowToBeOrdered})
            .OrderBy(r => r.TagOrderIndex, NaturalStringComparer.Instance).ToList();
        var indexOfRowToBeOrdered = sortedRows.IndexOf(newRowToBeOrdered);
        if (indexOfRowToBeOrdered == 0)
        {
            //there are tags with the same parent, but this one should be ordered first.
            return parentIndexOrMinusOne + 1 + userTagCategoryRows;
        }

        var indexOfRowBeforeOfTheRowToBeOrderedInTheListOrderedByTagIndex = indexOfRowToBeOrdered - 1;
        var rowViewModel = (RowViewModel) sortedRows[indexOfRowBeforeOfTheRowToBeOrderedInTheListOrderedByTagIndex];
        // The new row goes after the whole subtree of the sibling just before it in tag order.
        // This assumes that sibling is a RowViewModel already in the timeline.
        return GetIndexOfLastChildRow(rowViewModel) + 1;
    }

    protected RowViewModel TryGetParentOfTagDefinition(RowViewModel rootParent, RowViewModel row, EventTag tag)
    {
        if(rootParent is null)
        {
            // With no root parent, every non-category root row and all its descendants are
            // searched for the tag definition's parent.
            return TryGetParentOfTagDefinition(row, tag, _timeline.GetRootRows().Where(r => r is not IRootCategoryRow).SelectMany(r => _timeline.GetAllHierarchyChildRows(r).Concat([r])));
        }
        
        // A row one level below the given parent belongs directly under it, so no deeper search is
        // needed.
        if (tag == null || row.Level == rootParent.Level + 1)
        {
            return rootParent;
        }
        return TryGetParentOfTagDefinition(row, tag, _timeline.GetAllHierarchyChildRows(rootParent)) ?? rootParent;
    }

    private RowViewModel TryGetParentOfTagDefinition(
        RowViewModel row,
        EventTag tag, 
        IEnumerable<RowViewModel> allPossibleParents)
    {
        if (row is IUserTagRow userTagRow 
            && tag is not null
            && UserTagPrefixedName.TryGetCategoryAndName(tag.Text, out var category, out _))
        {
            return FindUserTagCategoryRow(category, userTagRow.TeamType, userTagRow.Team?.Text, userTagRow.Player?.Text, allPossibleParents);
        }

        var definition = GetTagDescriptor(tag);
        var tagDefinitionParentId = definition?.Definition?.ParentId;
        // For user tag rows whose definition has no parent, the definition itself acts as the
        // parent, so the user tag is placed under its definition's row.
        if (row is UserTagRowViewModel || row is UserTagCategoryRowViewModel)
        {
            if (definition?.Definition != null && !definition.Definition.HasParent)
            {
                tagDefinitionParentId = definition.Definition.Id;
            }
        }

        if (definition == null || string.IsNullOrEmpty(tagDefinitionParentId))
        {
            return null;
        }

        if (row is UserTagRowViewModel || row is UserTagCategoryRowViewModel)
        {
            // User tag rows must not attach to other user tag rows with the same referral node, or
            // they would nest under each other.
            return (RowViewModel) allPossibleParents.OfType<IRowViewModel>()
                .FirstOrDefault(r => r.Referral.NodeId == tagDefinitionParentId
                                     && r is not UserTagRowViewModel
                                     && r is not UserTagCategoryRowViewModel);
        }

        return (RowViewModel) allPossibleParents.OfType<IRowViewModel>()
            .FirstOrDefault(r => r.Referral.NodeId == tagDefinitionParentId);
    }

    protected virtual int GetIndexForNewRowWithoutTeamAndWithoutPlayer(RowViewModel row, EventTag tag = null)
    {
        //put it after the root parent node
        var rootParent = TryGetParentOfTagDefinition(null, row, tag);
        if (row is IHierarchicalTagOrderedRow rowToBeOrdered)
        {
            return GetIndexForNewHierarchicalTagOrderedRow(rootParent, rowToBeOrdered);
        }

        if (rootParent == null)
        {
            var rows = _timeline.GetRootRows().Where(r => r is not IRootCategoryRow).ToList();
            // The new row goes after all ordered and untagged root rows. This index assumes those
            // rows come first among the rows.
            return rows.OfType<IHierarchicalTagOrderedRow>().Count() + rows.OfType<UntaggedRowViewModel>().Count();
        }

        return GetIndexOfLastChildRow(rootParent) + 1;
    }

    /// <summary>
    /// Gets the index of the first team row (by row index), or the end of the timeline if there is no team row.
    /// </summary>
    protected int GetIndexOfNewRowWithoutTeam()
    {
        var index = _timeline.Rows.Count;
        // Teams are picked by their Index property, not their list position, and the list position
        // of that row is returned.
        var teamsAlphabet = _timeline.GetRootRows().OfType<TeamTagDefinitionRowViewModel>().OrderBy(r => r.Index)
            .FirstOrDefault();
        if (teamsAlphabet != null)
        {
            index = _timeline.Rows.IndexOf(teamsAlphabet);
        }

        return index;
    }

    protected virtual int GetIndexForNewRowWithPlayerWithoutTeam(RowViewModel row, EventTag playerTag, EventTag tag = null)
    {
        return _timeline.Rows.Count;
    }

    protected virtual int GetIndexForNewRowWithTeamWithoutPlayer(RowViewModel row, EventTag teamTag, TimelineTeamType teamType, EventTag tag = null)
    {
        if (row is TeamTagDefinitionRowViewModel teamRow)
        {
            return GetTeamRowIndex(teamRow);
        }

        // A team row must already exist for non-team rows under a team; AddTeamRows creates it
        // before any child rows.
        var newTeamRow = GetTeamRow(teamTag.Text, teamType);
        var rootParent = TryGetParentOfTagDefinition(newTeamRow, row, tag);
        if (row is IHierarchicalTagOrderedRow rowToBeOrdered)
        {
            return GetIndexForNewHierarchicalTagOrderedRow(rootParent, rowToBeOrdered);
        }

        return GetIndexOfLastChildRow(rootParent) + 1;
    }

    protected TeamTagDefinitionRowViewModel GetTeamRow(string teamName, TimelineTeamType teamType)
    {
        var teamRow = _timeline.Rows.OfType<TeamTagDefinitionRowViewModel>()
            .FirstOrDefault(r => r.TeamName == teamName && r.TeamType == teamType);
        return teamRow;
    }

    protected virtual int GetIndexForNewRowWithTeamAndPlayer(RowViewModel row, EventTag teamTag, EventTag playerTag,
        TimelineTeamType teamType, EventTag tag = null)
    {
        return _timeline.Rows.Count;
    }

    /// <summary>
    /// Get the index of a new or existing row which will be added to the timeline. This function will handle the case for correct indexing based upon
    /// the combination of teamTag, playerTag parameters, which can be null.
    /// </summary>
    /// <param name="tag">The event tag for which we are determining the indexing.</param>
    /// <param name="teamTag">The team tag. Will be null if no team tag exists.</param>
    /// <param name="playerTag">The player tag. Will be null if no player tag exists.</param>
    /// <returns>The index which the new tag row will reside in.</returns>
    /// <exception cref="InvalidOperationException"></exception>
    protected virtual int GetNewRowIndex(RowViewModel row, TimelineTeamType teamType, EventTag tag = null, EventTag teamTag = null,
        EventTag playerTag = null)
    {
        // On an empty timeline every row goes at 0, whatever its kind.
        if (!_timeline.Rows.Any())
        {
            return 0;
        }
        else
        {
            if (row is UntaggedRowViewModel)
            {
                // Untagged rows go directly after their team row; with no matching team row
                // IndexOf gives -1, so the row ends up at 0.
                var teamRow = GetTeamRow(teamTag?.Text, teamType);
                return _timeline.Rows.IndexOf(teamRow) + 1;
            }

            if (teamTag == null && playerTag == null)
            {
                return GetIndexForNewRowWithoutTeamAndWithoutPlayer(row, tag);
            }
            else if (teamTag == null && playerTag != null)
            {
                return GetIndexForNewRowWithPlayerWithoutTeam(row, playerTag, tag);
            }
            else if (teamTag != null && playerTag == null)
            {
                return GetIndexForNewRowWithTeamWithoutPlayer(row, teamTag, teamType, tag);
            }
            else if (teamTag != null && playerTag != null)
            {
                return GetIndexForNewRowWithTeamAndPlayer(row, teamTag, playerTag, teamType, tag);
            }
            else
            {
                throw new InvalidOperationException("All cases should be covered above");
            }
        }
    }

    /// <summary>
    /// Add a new row to the timeline based upon the passed:
    /// </summary>
    /// <param name="newRow">The row that is going to be added.</param>
    /// <param name="tag">The tag that exists in the row.</param>
    /// <param name="teamTag">The team tag used for filtering.</param>
    /// <param name="playerTag">The player tag used for filtering.</param>
    protected void AddNewRow(RowViewModel newRow, TimelineTeamType teamType, EventTag tag = null, EventTag teamTag = null,
        EventTag playerTag = null)
    {
        var index = GetNewRowIndex(newRow, teamType, tag, teamTag, playerTag);
        // The parent is worked out from the default index before any saved order is applied; the
        // saved order only moves the row among that parent's children.
        var parentRow = _timeline.GetParentRow(index, newRow.Level);
        InitializeRow(newRow, parentRow);
        // Saved order overrides the computed index so that rows rebuilt after filtering keep the
        // order the user saved.
        if (TryGetIndexOfNewRowInParentWithSavedOrder(newRow, parentRow, _perspective, out var newIndex))
        {
            index = newIndex;
        }

        _timeline.Rows.Insert(index, newRow);
    }

    /// <summary>
    /// Inits collapsed state and assigns parent.
    /// </summary>
    private void InitializeRow(RowViewModel newRow, RowViewModel parentRow)
    {
        if (newRow is ITimelineRowWithParent rowWithParent)
        {
            rowWithParent.Parent = parentRow;
        }

        // A collapsed state saved by StoreCollapsedRowIds wins over the default, so a filter
        // rebuild does not undo what the user collapsed.
        if (_perspective.CollapsedRowsSnapshot?.TryGetValue(newRow.Identity, out var isCollapsed) == true)
        {
            newRow.IsCollapsed = isCollapsed;
        }
        else
        {
            newRow.IsCollapsed = newRow.IsCollapsedByDefault;
        }
    }

    /// <summary>
    /// If the saved timeline order contains the id of the passed row, it will assume the new index based upon the order of
    /// sibling rows in the saved order list. This ensures that when a filter has been applied, that the restored filters
    /// rows appear in the same order as they did when the user saved the timeline order.
    /// <example>
    /// A team contains players 1, 3 and 5 and the new row id is for a row for player 2. The row is contained in the timeline order list.
    /// The new index returned from this method will indicate the index where the row should be inserted to appear
    /// between the rows for player 1 and player 3.
    /// </example>
    /// </summary>
    /// <param name="newRow">The new row that is being added to the timeline.</param>
    /// <param name="parentRow">The newRow parent row. The newRow index is relative to this rows' children.</param>
    /// <param name="perspective">The current perspective.</param>
    /// <param name="newIndex">The index where the new row should appear based upon the order it was saved in.</param>
    /// <returns>
    /// True if the row contains the savedOrder that should be reapplied.
    /// </returns>
    protected bool TryGetIndexOfNewRowInParentWithSavedOrder(RowViewModel newRow, RowViewModel parentRow,
        TimelineSourceEditPerspectiveBase perspective, out int newIndex)
    {
        newIndex = -1;
        var savedOrderIds = _edit.GetTimelineRowsOrder(perspective?.Title, parentRow?.Identity);
        if (savedOrderIds == null)
        {
            //new perspective only, means no timeline order has been stored yet
            return false;
        }

        var siblingRows = parentRow != null
            ? _timeline.GetDirectChildRows(parentRow).ToList()
            : _timeline.GetRootRows();

        // A row missing from the saved order goes at the end of its parent's subtree, or at the
        // end of the timeline for root rows.
        if (!savedOrderIds.Contains(newRow.Identity))
        {
            //if its not in the saved row order append it at the end
            if (parentRow == null)
            {
                newIndex = _timeline.Rows.Count;
            }
            else
            {
                newIndex = GetIndexOfLastChildRow(parentRow) + 1;
            }

            return true;
        }

        //if there are no sibling rows in the current timeline.Rows collection, we can return immediately here
        if (siblingRows.Count == 0)
        {
            // With no siblings yet, the row goes directly after its parent, or at 0 at root level,
            // where IndexOf gives -1.
            newIndex = _timeline.Rows.IndexOf(parentRow) + 1;
            return true;
        }

        //the passed row is an existing row from the dictionary and needs to be inserted where it fits.
        var indexOfRow = savedOrderIds.IndexOf(newRow.Identity);

        //now look at all siblings that equally exist in the saved order in relation to the index of the new row (search up to index 0)
        for (int i = indexOfRow; i >= 0; i--)
        {
            var foundSiblingRow = siblingRows.FirstOrDefault(r => r.Identity == savedOrderIds[i]);
            if (foundSiblingRow != null)
            {
                newIndex = GetIndexOfLastChildRow(foundSiblingRow) + 1;
                return true;
            }
        }

        //then the rows after the new row (search up to maximum)
        for (int i = indexOfRow; i < savedOrderIds.Length; i++)
        {
            var foundSiblingRow = siblingRows.FirstOrDefault(r => r.Identity == savedOrderIds[i]);
            if (foundSiblingRow != null)
            {
                newIndex = _timeline.Rows.IndexOf(foundSiblingRow);
                return true;
            }
        }

        //if there are no saved order rows at all, then just put it at the end of its parent subtree
        newIndex = parentRow == null ? _timeline.Rows.Count : GetIndexOfLastChildRow(parentRow) + 1;
        return true;
    }

    protected virtual int GetTeamRowIndex(TeamTagDefinitionRowViewModel teamRow)
    {
        var teamRows = _timeline.Rows.OfType<TeamTagDefinitionRowViewModel>().ToList();
        if (teamRows.Count == 0)
        {
            // With no team rows, the team goes after the subtree of the root row with the highest
            // Index.
            var root = _timeline.GetRootRows().OrderByDescending(r => r.Index).FirstOrDefault();
            if (root == null)
            {
                return 0;
            }

            return GetIndexOfLastChildRow(root) + 1;
        }

        // Team order uses natural comparison on TeamOrder; the new team row goes before the next
        // team in that order or after the last team's subtree.
        var roomsOrderedAfterInsert = teamRows.Concat(new[] {teamRow})
            .OrderBy(r => r.TeamOrder, NaturalStringComparer.Instance).ToList();
        var index = roomsOrderedAfterInsert.IndexOf(teamRow);
        if (index == roomsOrderedAfterInsert.Count - 1)
        {
            //last index in the ordered listing. Insert then directly at the index of the last existing row
            return GetIndexOfLastChildRow(teamRows[teamRows.Count - 1]) + 1;
        }

        //insert it directly before the following team row
        return _timeline.Rows.IndexOf(roomsOrderedAfterInsert[index + 1]);
    }

    protected CustomerClipIncidentViewModel GetCreateIncident(CustomerClipRowBaseViewModel clip, RowViewModel row, EventTag sourceTag = null)
    {
        var modelTransientId = clip.GetModel().TransientId;
        
        // GetRowMap seeds a row's map from incidents already on it, keyed by incident ids that
        // parse as Guids, so rows that existed before this map was built are still deduplicated.
        if (_incidentsMap.GetOrAdd(row, GetRowMap).TryGetValue(modelTransientId, out CustomerClipIncidentViewModel existing))
        {
            return existing;
        }
        
        var incident = _createIncident(clip, row, sourceTag);
        row.Incidents.Add(incident);

        // The map entry is written only after the incident is added to the row; the indexer is
        // safe here because GetOrAdd above has already created the inner map for this row.
        _incidentsMap[row][modelTransientId] = incident;
        return incident;
    }

    /// <summary>
    /// Called when incident is removed from row
    /// </summary>
    public void OnIncidentRemoved(CustomerClipIncidentViewModel removedIncident, CustomerClipRowBaseViewModel clip)
    {
        // The lookup uses the removed incident's GroupRow, so an incident whose GroupRow differs
        // from the row it was registered under is not removed from the map.
        var modelTransientId = clip.GetModel().TransientId;
        
        if (_incidentsMap.TryGetValue(removedIncident.GroupRow, out var clips))
        {
            clips.TryRemove(modelTransientId, out _);
        }
    }

    public class IncidentsMap : ConcurrentDictionary<RowViewModel, ConcurrentDictionary<Guid, CustomerClipIncidentViewModel>>
    {
    }

    private static ConcurrentDictionary<Guid, CustomerClipIncidentViewModel> GetRowMap(RowViewModel row)
    {
        var modelMap = new ConcurrentDictionary<Guid, CustomerClipIncidentViewModel>();

        foreach (var incident in row.Incidents)
        {
            if (Guid.TryParse(incident.Id, out Guid id) && incident is CustomerClipIncidentViewModel clipInc)
            {
                modelMap[id] = clipInc;
            }
        }

        return modelMap;
    }

    public TagDescriptor GetTagDescriptor(EventTag tag)
    {
        return TaggingExtensions.GetTagDescriptor(TagHierarchy, tag);
    }
    
    /// <summary>
    /// Returns all tags of the clips of type SportEvent, NonSportEvent that either have no parent or the parent is not visible in hierarchy.
    /// </summary>
    /// <returns>Dictionary that holds the clip states as keys and all relevant tags in array as values.</returns>
    public virtual Dictionary<CustomerClipState, EventTag[]> GetClipsAndTheirTagsForPrint(bool selectedOnly)
    {
        var clipTags = new Dictionary<CustomerClipState, List<EventTag>>();

        //Prepare Data to traverse
        string[] tagHierarchyIds = _tagHierarchyRepository.Get().Select(h => h.Id).ToArray();
        // Definitions are collected from every hierarchy in the repository, not only the loaded
        // TagHierarchy.
        var allTagDefinitions = tagHierarchyIds.SelectMany(h => _tagHierarchyRepository.Get(h)).ToArray();
        var tagDefinitionsWithHiddenInTimeLineParent = allTagDefinitions
            .Where(td => td.ParentTag?.VisibleInTimeline == false).ToArray();
        //HashSet for faster lookup.
        var tagDefinitionsIdsWithHiddenInTimeLineParent =
            new HashSet<string>(tagDefinitionsWithHiddenInTimeLineParent.Select(td => td.Id));
        
        // Tags are collected per clip across all rows, so a clip on several rows gathers the
        // source tags of every row it sits on.
        foreach (var incident in _timeline.Rows
                     .SelectMany(r => r.Incidents).OfType<TimelineClipIncidentViewModel>()
                     .Where(i => i.IsSelected || !selectedOnly))
        {
            var clip = incident.Clip?.GetModel();
            if (clip == null || incident.SourceTag is null)
                continue;
            if (!clipTags.ContainsKey(clip))
                clipTags.Add(clip, new List<EventTag>());
            if (!clipTags[clip].Contains(incident.SourceTag))
                clipTags[clip].Add(incident.SourceTag);

            // When a tag's parent is hidden in the timeline, the clip's matching parent tag is
            // added as well so that print output keeps the category. Sport parents must match the
            // same team and player text.
            if (tagDefinitionsIdsWithHiddenInTimeLineParent.Contains(incident.SourceTag.NodeId))
            {
                var tagDefinition =
                    tagDefinitionsWithHiddenInTimeLineParent.FirstOrDefault(
                        td => td.Id == incident.SourceTag.NodeId);
                EventTag parentTag = null;
                if (incident.SourceTag is SportEventTag sportTag)
                {
                    parentTag = incident.Clip.Tags.GetSportEventTags()
                        .FirstOrDefault(t => t.NodeId == tagDefinition.ParentId && t.TeamTagText == sportTag.TeamTagText 
                                                                                && t.PlayerTagText == sportTag.PlayerTagText);
                }
                else
                {
                    parentTag = incident.Clip.Tags.GetNonSportEventTags()
                        .FirstOrDefault(t => t.NodeId == tagDefinition.ParentId);
                }

                if (parentTag != null)
                {
                    clipTags[clip].Add(parentTag);
                }
            }
        }

        // Distinct runs again because parent tags are added without a duplicate check.
        return clipTags.ToDictionary(k => k.Key, k => k.Value.Distinct().ToArray());
    }
}
