/*
 * Builds a player-oriented timeline. Each team gets a team-only row for clips without a player,
 * then player rows. Under a player, tags from play-type, offense-category and defense hierarchies
 * go into their own folder rows. The index overrides then decide where each new row lands. Under a
 * player, plain tag rows come first, followed by the offense-category, defense and play-types
 * folders in that order. Players are ordered naturally by name. Rows are found and reused by
 * matching team and player text, so repeated passes do not create duplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Editor.ViewModel.Events;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Timeline;
using Pelberia.Editor.Model;
using LanvaLix.Editor;
using LanvaLix.Sport;
using LanvaLix.Tagging;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.Panels.Timeline;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Client.Controls.Timeline;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.Perspectives;

internal partial class PlayersHierarchyTimelineBridgeAssistant : HierarchyTimelineBridgeAssistantBase
{
	/// <summary>
	/// Hierarchy ids whose tags go into a dedicated folder under a player. It stays null until Init
	/// runs, and CreateTimelineRowInternal reads it whenever a player tag is given, so Init must
	/// finish before such rows are created.
	/// </summary>
	private HashSet<string>? _hierarchiesWithDedicatedFolder;

	protected override bool IncludeOffenseDefenseTags => true;

	public PlayersHierarchyTimelineBridgeAssistant(ITagHierarchyRepository tagHierarchyRepository, CreateIncidentViewModelDelegate createIncident)
		: base(tagHierarchyRepository, createIncident)
	{
	}

	public override async Task Init(BaseTimelineViewModel timeline, GameRef gameData, CustomerEdit? edit, TimelineSourceEditPerspectiveBase perspective)
	{
		await base.Init(timeline, gameData, edit, perspective);
		// Runs after base.Init has completed, then joins the play-type ids, the offense-category
		// ids and the single defense id into one set. Duplicate ids collapse, and the set gives
		// cheap Contains checks during row creation.
		_hierarchiesWithDedicatedFolder = _playTypeHierarchies.Concat(_offenseCategoryHierarchies).Concat(new string[1] { _defenseHierarchyId }).ToHashSet();
	}

	/// <summary>
	/// Builds this team's rows in two phases. First, clips that carry no player may produce a
	/// team-only row plus stat rows. Then player rows are appended from the scoped team clips, and
	/// this happens even when nonPlayerClips is empty.
	/// </summary>
	protected override List<CustomerClipIncidentViewModel> AddRowsWithTeam(EventTag teamTag, CustomerClipRowBaseViewModel[] taggedClips, Func<EventTag, bool> tagsSelector, EventTag[] teamTags, CustomerClipRowBaseViewModel[] scopedTeamClips, List<EventTag> scopedTags, CustomerClipRowBaseViewModel[] nonPlayerClips, AppliedTimelineFilters filters, TimelineTeamType teamType)
	{
		List<CustomerClipIncidentViewModel> list = new List<CustomerClipIncidentViewModel>();
		// Falls back to the sport tag's team text when the tag has no Text. The result is null
		// when neither is available.
		string teamText = teamTag.Text ?? (teamTag as SportEventTag)?.TeamTagText;
		if (nonPlayerClips.Any())
		{
			// Pools tags from two sources. The first is sport tags that pass the selector, match
			// the team and have no player. The second is every non-sport tag of clips included for
			// the team that have no player and at least one selected non-sport tag, so unselected
			// tags of such clips come along too. Tags from player hierarchies and the team tags
			// themselves are then removed. Except also drops duplicates before the offense/defense
			// filtering runs.
			List<EventTag> filteredTagsWithoutOffenseDefenseTags = TryFilterOutOffenseDefenseTags(nonPlayerClips.SelectMany((CustomerClipRowBaseViewModel c) => c.GetSportEventTags()).Where(delegate(SportEventTag t)
			{
				if (tagsSelector(t))
				{
					return t.FilterSportTag(teamText, null, _playerHierarchies) && !t.GetHasPlayer(_playerHierarchies);
				}
				return false;
			}).Concat(nonPlayerClips.Where((CustomerClipRowBaseViewModel c) => c.GetIsClipIncludedByNonSportTags(teamText, _teamHierarchies, null, _playerHierarchies) && !c.GetNonSportTagsHasPlayer(_playerHierarchies) && c.GetNonSportEventTags().Any(tagsSelector)).SelectMany((CustomerClipRowBaseViewModel c) => c.GetNonSportEventTags())).Where((EventTag t) => !_playerHierarchies.Contains(t.TagHierarchyId)).Except(teamTags).ToList()).ToList();
			// When every candidate tag was filtered out, no team-only row is created, and the
			// player rows below are still added.
			if (filteredTagsWithoutOffenseDefenseTags.Count > 0)
			{
				TeamOnlyRowViewModel createTeamEventsTimeLineRow = GetCreateTeamEventsTimeLineRow(teamTag, teamType);
				// Each clip is selected once, even when several of its tags are in the filtered
				// list, so it gets a single incident on the team-only row.
				foreach (CustomerClipRowBaseViewModel item in nonPlayerClips.Where((CustomerClipRowBaseViewModel c) => c.Tags.Any((EventTag t) => filteredTagsWithoutOffenseDefenseTags.Contains(t))))
				{
					list.Add(GetCreateIncident(item, createTeamEventsTimeLineRow));
				}
				list.AddRange(AddStatRows(nonPlayerClips, filteredTagsWithoutOffenseDefenseTags, tagsSelector, teamType, teamTag));
			}
		}
		// The player rows use the scoped clips and tags rather than nonPlayerClips, so clips with
		// players end up here.
		list.AddRange(AddPlayerRows(scopedTeamClips, scopedTags, tagsSelector, filters, teamType, teamTag, teamTags));
		return list;
	}

	protected override List<CustomerClipIncidentViewModel> AddRowsWithoutTeam(CustomerClipRowBaseViewModel[] clipsWithMissingTeam, Func<EventTag, bool> tagsSelector, List<EventTag> tagsWithoutTeam, AppliedTimelineFilters filters, TimelineTeamType teamType)
	{
		// The base class produces the non-player rows for clips lacking a team. The player rows
		// are added afterwards with no team tag, which leads to the "no team" row variants.
		List<CustomerClipIncidentViewModel> list = base.AddRowsWithoutTeam(clipsWithMissingTeam, tagsSelector, tagsWithoutTeam, filters, teamType);
		list.AddRange(AddPlayerRows(clipsWithMissingTeam, tagsWithoutTeam, tagsSelector, filters, teamType));
		return list;
	}

	protected override (List<RowViewModel> rowsToAdd, List<CustomerClipIncidentViewModel> incidentsToAdd) TryAddExtraRowsForStatRows(IEnumerable<CustomerClipRowBaseViewModel> clips, IEnumerable<EventTag> tags, Func<EventTag, bool> tagSelector, TimelineTeamType teamType, EventTag? teamTag = null, EventTag? playerTag = null)
	{
		(List<RowViewModel>, List<CustomerClipIncidentViewModel>) tuple = base.TryAddExtraRowsForStatRows(clips, tags, tagSelector, teamType, teamTag, playerTag);
		// Folders are only added for a player without a team. The flag is recomputed before each
		// of the three passes because each pass overwrites it with whether it found any clips.
		bool addFolder = teamTag == null && playerTag != null;
		List<CustomerClipRowBaseViewModel> playTypeClips = null;
		if (addFolder)
		{
			// Keeps clips that the shared inclusion check accepts for this player's text, with the
			// predicate narrowed to play-type hierarchy tags that the selector accepts. A clip
			// matching several hierarchies gets an incident in each matching folder.
			playTypeClips = clips.Where((CustomerClipRowBaseViewModel c) => c.GetIsClipIncludedByNonSportTags(null, _teamHierarchies, playerTag.Text, _playerHierarchies, null, null, (EventTag t) => _playTypeHierarchies.Contains(t.TagHierarchyId) && tagSelector(t))).ToList();
			addFolder = playTypeClips.Count > 0;
		}
		RowViewModel playTypeRow = null;
		if (addFolder)
		{
			// The team is passed as null here, so the lookup returns or creates the no-team
			// play-types folder for this player.
			playTypeRow = GetCreatePlayerPlayTypeTimelineRow(playerTag, null, teamType);
			tuple.Item1.Add(playTypeRow);
		}
		if (addFolder)
		{
			foreach (CustomerClipRowBaseViewModel item in playTypeClips)
			{
				tuple.Item2.Add(GetCreateIncident(item, playTypeRow));
			}
		}
		addFolder = teamTag == null && playerTag != null;
		List<CustomerClipRowBaseViewModel> offCategoryClips = null;
		if (addFolder)
		{
			// Same filtering as the play-type pass, but the predicate keeps only tags from
			// offense-category hierarchies.
			offCategoryClips = clips.Where((CustomerClipRowBaseViewModel c) => c.GetIsClipIncludedByNonSportTags(null, _teamHierarchies, playerTag.Text, _playerHierarchies, null, null, (EventTag t) => _offenseCategoryHierarchies.Contains(t.TagHierarchyId) && tagSelector(t))).ToList();
			addFolder = offCategoryClips.Count > 0;
		}
		RowViewModel offCategoryRow = null;
		if (addFolder)
		{
			offCategoryRow = GetCreatePlayerOffenseCategoryTimelineRow(playerTag, null, teamType);
			tuple.Item1.Add(offCategoryRow);
			foreach (CustomerClipRowBaseViewModel item2 in offCategoryClips)
			{
				tuple.Item2.Add(GetCreateIncident(item2, offCategoryRow));
			}
		}
		addFolder = teamTag == null && playerTag != null;
		List<CustomerClipRowBaseViewModel> defenseClips = null;
		if (addFolder)
		{
			// Here the predicate compares against the single defense hierarchy id instead of a
			// set.
			defenseClips = clips.Where((CustomerClipRowBaseViewModel c) => c.GetIsClipIncludedByNonSportTags(null, _teamHierarchies, playerTag.Text, _playerHierarchies, null, null, (EventTag t) => _defenseHierarchyId == t.TagHierarchyId && tagSelector(t))).ToList();
			addFolder = defenseClips.Count > 0;
		}
		RowViewModel defenseRow = null;
		if (addFolder)
		{
			defenseRow = GetCreatePlayerDefenseTimelineRow(playerTag, null, teamType);
			tuple.Item1.Add(defenseRow);
			foreach (CustomerClipRowBaseViewModel item3 in defenseClips)
			{
				tuple.Item2.Add(GetCreateIncident(item3, defenseRow));
			}
		}
		return tuple;
	}

	/// <summary>
	/// Adjusts the nesting depth of rows created by the base class. Tag definition and user tag
	/// rows go one level deeper under a team with no player, because they sit inside the team-only
	/// row. With a player, they go one level deeper when their hierarchy has a dedicated folder.
	/// For example, a defense tag for a player gets base Level + 1. Other-tag rows are indented
	/// only in the team-without-player case.
	/// </summary>
	protected override RowViewModel CreateTimelineRowInternal(EventTag tag, TimelineTeamType teamType, EventTag? teamTag = null, EventTag? playerTag = null)
	{
		RowViewModel rowViewModel = base.CreateTimelineRowInternal(tag, teamType, teamTag, playerTag);
		if (rowViewModel is TagDefinitionRowViewModel || rowViewModel is UserTagRowViewModel)
		{
			if (teamTag != null && playerTag == null)
			{
				rowViewModel.Level++;
			}
			if (playerTag != null && _hierarchiesWithDedicatedFolder.Contains(tag.TagHierarchyId))
			{
				rowViewModel.Level++;
			}
		}
		if (rowViewModel is OtherTagRowViewModel && playerTag == null && teamTag != null)
		{
			rowViewModel.Level++;
		}
		return rowViewModel;
	}

	private TeamOnlyRowViewModel GetCreateTeamEventsTimeLineRow(EventTag teamTag, TimelineTeamType teamType)
	{
		// Reuses an existing team-only row with the same team name, so repeated calls for one team
		// share a row.
		TeamOnlyRowViewModel teamOnlyRowViewModel = _timeline.Rows.OfType<TeamOnlyRowViewModel>().FirstOrDefault((TeamOnlyRowViewModel r) => r.TeamName == teamTag.Text);
		if (teamOnlyRowViewModel != null)
		{
			return teamOnlyRowViewModel;
		}
		TeamOnlyRowViewModel teamOnlyRowViewModel2 = new TeamOnlyRowViewModel(teamTag.Text, teamType);
		AddNewRow(teamOnlyRowViewModel2, teamType, null, teamTag);
		return teamOnlyRowViewModel2;
	}

	/// <summary>
	/// Returns the play-types folder for a player, creating and inserting it if missing. Without a
	/// team, the match is on player name alone. With a team, both team and player names must match,
	/// and a different row type is used.
	/// </summary>
	protected RowViewModel GetCreatePlayerPlayTypeTimelineRow(EventTag playerTag, EventTag? teamTag, TimelineTeamType teamType)
	{
		if (teamTag == null)
		{
			PlayerPlayTypesNoTeamRowViewModel playerPlayTypesNoTeamRowViewModel = _timeline.Rows.OfType<PlayerPlayTypesNoTeamRowViewModel>().FirstOrDefault((PlayerPlayTypesNoTeamRowViewModel k) => k.PlayerName == playerTag?.Text);
			if (playerPlayTypesNoTeamRowViewModel == null)
			{
				playerPlayTypesNoTeamRowViewModel = new PlayerPlayTypesNoTeamRowViewModel(playerTag.Text, _playTypeHierarchies, teamType);
				AddNewRow(playerPlayTypesNoTeamRowViewModel, teamType, null, teamTag, playerTag);
			}
			return playerPlayTypesNoTeamRowViewModel;
		}
		PlayerPlayTypesRowViewModel playerPlayTypesRowViewModel = _timeline.Rows.OfType<PlayerPlayTypesRowViewModel>().FirstOrDefault((PlayerPlayTypesRowViewModel r) => r.TeamName == teamTag.Text && r.PlayerName == playerTag.Text);
		if (playerPlayTypesRowViewModel != null)
		{
			return playerPlayTypesRowViewModel;
		}
		PlayerPlayTypesRowViewModel playerPlayTypesRowViewModel2 = new PlayerPlayTypesRowViewModel(teamTag.Text, playerTag.Text, _playTypeHierarchies, teamType);
		AddNewRow(playerPlayTypesRowViewModel2, teamType, null, teamTag, playerTag);
		return playerPlayTypesRowViewModel2;
	}

	/// <summary>
	/// Same get-or-create pattern as the play-types folder, for offense categories. The folder is
	/// given the offense-category hierarchy list.
	/// </summary>
	protected RowViewModel GetCreatePlayerOffenseCategoryTimelineRow(EventTag playerTag, EventTag? teamTag, TimelineTeamType teamType)
	{
		if (teamTag == null)
		{
			PlayerOffenseCategoryNoTeamRowViewModel playerOffenseCategoryNoTeamRowViewModel = _timeline.Rows.OfType<PlayerOffenseCategoryNoTeamRowViewModel>().FirstOrDefault((PlayerOffenseCategoryNoTeamRowViewModel k) => k.PlayerName == playerTag?.Text);
			if (playerOffenseCategoryNoTeamRowViewModel == null)
			{
				playerOffenseCategoryNoTeamRowViewModel = new PlayerOffenseCategoryNoTeamRowViewModel(playerTag.Text, _offenseCategoryHierarchies, teamType);
				AddNewRow(playerOffenseCategoryNoTeamRowViewModel, teamType, null, teamTag, playerTag);
			}
			return playerOffenseCategoryNoTeamRowViewModel;
		}
		PlayerOffenseCategoryRowViewModel playerOffenseCategoryRowViewModel = _timeline.Rows.OfType<PlayerOffenseCategoryRowViewModel>().FirstOrDefault((PlayerOffenseCategoryRowViewModel r) => r.TeamName == teamTag.Text && r.PlayerName == playerTag.Text);
		if (playerOffenseCategoryRowViewModel != null)
		{
			return playerOffenseCategoryRowViewModel;
		}
		PlayerOffenseCategoryRowViewModel playerOffenseCategoryRowViewModel2 = new PlayerOffenseCategoryRowViewModel(teamTag.Text, playerTag.Text, _offenseCategoryHierarchies, teamType);
		AddNewRow(playerOffenseCategoryRowViewModel2, teamType, null, teamTag, playerTag);
		return playerOffenseCategoryRowViewModel2;
	}

	/// <summary>
	/// Same get-or-create pattern for the defense folder. It receives the single defense hierarchy
	/// id rather than a list.
	/// </summary>
	protected RowViewModel GetCreatePlayerDefenseTimelineRow(EventTag playerTag, EventTag? teamTag, TimelineTeamType teamType)
	{
		if (teamTag == null)
		{
			PlayerDefenseNoTeamRowViewModel playerDefenseNoTeamRowViewModel = _timeline.Rows.OfType<PlayerDefenseNoTeamRowViewModel>().FirstOrDefault((PlayerDefenseNoTeamRowViewModel k) => k.PlayerName == playerTag?.Text);
			if (playerDefenseNoTeamRowViewModel == null)
			{
				playerDefenseNoTeamRowViewModel = new PlayerDefenseNoTeamRowViewModel(playerTag.Text, _defenseHierarchyId, teamType);
				AddNewRow(playerDefenseNoTeamRowViewModel, teamType, null, teamTag, playerTag);
			}
			return playerDefenseNoTeamRowViewModel;
		}
		PlayerDefenseRowViewModel playerDefenseRowViewModel = _timeline.Rows.OfType<PlayerDefenseRowViewModel>().FirstOrDefault((PlayerDefenseRowViewModel r) => r.TeamName == teamTag.Text && r.PlayerName == playerTag.Text);
		if (playerDefenseRowViewModel != null)
		{
			return playerDefenseRowViewModel;
		}
		PlayerDefenseRowViewModel playerDefenseRowViewModel2 = new PlayerDefenseRowViewModel(teamTag.Text, playerTag.Text, _defenseHierarchyId, teamType);
		AddNewRow(playerDefenseRowViewModel2, teamType, null, teamTag, playerTag);
		return playerDefenseRowViewModel2;
	}

	private PlayerUserTagRowViewModel GetCreatePlayerTimelineRow(EventTag playerTag, TimelineTeamType teamType, EventTag? teamTag = null)
	{
		// Matches on both player and team text. A null teamTag matches only player rows whose Team
		// text is null.
		PlayerUserTagRowViewModel playerUserTagRowViewModel = _timeline.Rows.OfType<PlayerUserTagRowViewModel>().FirstOrDefault((PlayerUserTagRowViewModel r) => r.Player?.Text == playerTag.Text && r.Team?.Text == teamTag?.Text);
		if (playerUserTagRowViewModel != null)
		{
			return playerUserTagRowViewModel;
		}
		PlayerUserTagRowViewModel playerUserTagRowViewModel2 = new PlayerUserTagRowViewModel(playerTag, teamType, teamTag);
		AddNewRow(playerUserTagRowViewModel2, teamType, null, teamTag, playerTag);
		return playerUserTagRowViewModel2;
	}

	/// <summary>
	/// Chooses insertion indexes for the row types this perspective adds. Any other row type falls
	/// through to the base class.
	/// </summary>
	protected override int GetNewRowIndex(RowViewModel row, TimelineTeamType teamType, EventTag? tag = null, EventTag? teamTag = null, EventTag? playerTag = null)
	{
		if (row is TeamOnlyRowViewModel)
		{
			// Places the team-only row right after the last row under the team's row.
			return GetIndexOfLastChildRow(GetTeamRow(teamTag?.Text, teamType)) + 1;
		}
		// Inserting at an existing sibling's index pushes that sibling down. The offense-category
		// folder therefore lands before the defense folder if one exists, otherwise before the
		// play-types folder, otherwise at the end of the player's rows.
		if (row is PlayerOffenseCategoryRowViewModel)
		{
			PlayerUserTagRowViewModel playerUserTagRowViewModel = _timeline.Rows.OfType<PlayerUserTagRowViewModel>().FirstOrDefault((PlayerUserTagRowViewModel r) => r.Player?.Text == playerTag.Text && r.Team?.Text == teamTag?.Text);
			if (_timeline.GetDirectChildRows(playerUserTagRowViewModel).OfType<PlayerDefenseRowViewModel>().FirstOrDefault() is PlayerDefenseRowViewModel result)
			{
				return _timeline.Rows.IndexOf(result);
			}
			if (_timeline.GetDirectChildRows(playerUserTagRowViewModel).OfType<PlayerPlayTypesRowViewModel>().FirstOrDefault() is PlayerPlayTypesRowViewModel playerPlayTypesRowViewModel)
			{
				return _timeline.Rows.IndexOf(playerPlayTypesRowViewModel);
			}
			return GetIndexOfLastChildRow(playerUserTagRowViewModel) + 1;
		}
		// The defense folder goes before an existing play-types folder, or at the end of the
		// player's rows when there is none.
		if (row is PlayerDefenseRowViewModel)
		{
			PlayerUserTagRowViewModel playerUserTagRowViewModel2 = _timeline.Rows.OfType<PlayerUserTagRowViewModel>().FirstOrDefault((PlayerUserTagRowViewModel r) => r.Player?.Text == playerTag.Text && r.Team?.Text == teamTag?.Text);
			if (!(_timeline.GetDirectChildRows(playerUserTagRowViewModel2).OfType<PlayerPlayTypesRowViewModel>().FirstOrDefault() is PlayerPlayTypesRowViewModel playerPlayTypesRowViewModel2))
			{
				return GetIndexOfLastChildRow(playerUserTagRowViewModel2) + 1;
			}
			return _timeline.Rows.IndexOf(playerPlayTypesRowViewModel2);
		}
		// The play-types folder is always appended after the player's last row, keeping it last
		// among the folders.
		if (row is PlayerPlayTypesRowViewModel)
		{
			PlayerUserTagRowViewModel playerUserTagRowViewModel3 = _timeline.Rows.OfType<PlayerUserTagRowViewModel>().FirstOrDefault((PlayerUserTagRowViewModel r) => r.Player?.Text == playerTag.Text && r.Team?.Text == teamTag?.Text);
			return GetIndexOfLastChildRow(playerUserTagRowViewModel3) + 1;
		}
		// Same ordering rules as the team variants, but the player row lookup requires a null team
		// text.
		if (row is PlayerDefenseNoTeamRowViewModel)
		{
			PlayerUserTagRowViewModel playerUserTagRowViewModel4 = _timeline.Rows.OfType<PlayerUserTagRowViewModel>().FirstOrDefault((PlayerUserTagRowViewModel r) => r.Player?.Text == playerTag.Text && r.Team?.Text == null);
			if (!(_timeline.GetDirectChildRows(playerUserTagRowViewModel4).OfType<PlayerPlayTypesNoTeamRowViewModel>().FirstOrDefault() is PlayerPlayTypesNoTeamRowViewModel playerPlayTypesNoTeamRowViewModel))
			{
				return GetIndexOfLastChildRow(playerUserTagRowViewModel4) + 1;
			}
			return _timeline.Rows.IndexOf(playerPlayTypesNoTeamRowViewModel);
		}
		if (row is PlayerOffenseCategoryNoTeamRowViewModel)
		{
			PlayerUserTagRowViewModel playerUserTagRowViewModel5 = _timeline.Rows.OfType<PlayerUserTagRowViewModel>().FirstOrDefault((PlayerUserTagRowViewModel r) => r.Player?.Text == playerTag.Text && r.Team?.Text == null);
			if (_timeline.GetDirectChildRows(playerUserTagRowViewModel5).OfType<PlayerDefenseNoTeamRowViewModel>().FirstOrDefault() is PlayerDefenseNoTeamRowViewModel result2)
			{
				return _timeline.Rows.IndexOf(result2);
			}
			if (_timeline.GetDirectChildRows(playerUserTagRowViewModel5).OfType<PlayerPlayTypesNoTeamRowViewModel>().FirstOrDefault() is PlayerPlayTypesNoTeamRowViewModel playerPlayTypesNoTeamRowViewModel2)
			{
				return _timeline.Rows.IndexOf(playerPlayTypesNoTeamRowViewModel2);
			}
			return GetIndexOfLastChildRow(playerUserTagRowViewModel5) + 1;
		}
		if (row is PlayerPlayTypesNoTeamRowViewModel)
		{
			PlayerUserTagRowViewModel playerUserTagRowViewModel6 = _timeline.Rows.OfType<PlayerUserTagRowViewModel>().FirstOrDefault((PlayerUserTagRowViewModel r) => r.Player?.Text == playerTag.Text && r.Team?.Text == null);
			return GetIndexOfLastChildRow(playerUserTagRowViewModel6) + 1;
		}
		return base.GetNewRowIndex(row, teamType, tag, teamTag, playerTag);
	}

	/// <summary>
	/// Returns the index of the last row that comes before the first root team row, where team rows
	/// are ordered by Index. If the first team row is at 5, this returns 4. With no team rows it
	/// returns the last index, and for an empty timeline it returns 0.
	/// </summary>
	private int GetIndexOfLastRowWithoutTeam()
	{
		if (_timeline.GetRootRows().OfType<TeamTagDefinitionRowViewModel>().OrderBy((TeamTagDefinitionRowViewModel r) => r.Index).FirstOrDefault() is TeamTagDefinitionRowViewModel child)
		{
			return _timeline.Rows.IndexOf(child) - 1;
		}
		if (_timeline.Rows.Count != 0)
		{
			return _timeline.Rows.Count - 1;
		}
		return 0;
	}

	/// <summary>
	/// Finds where a new player row goes among its siblings, either under parentRow or among root
	/// rows when parentRow is null. It sorts the existing titles plus the new name with the natural
	/// comparer. For existing "P2" and "P10", a new "P3" sorts between them, so it takes the index
	/// of the "P10" row.
	/// </summary>
	protected int GetIndexOfPlayerRowOrderedAlphabetically(EventTag playerTag, RowViewModel? parentRow)
	{
		List<PlayerUserTagRowViewModel> list = ((parentRow != null) ? _timeline.GetDirectChildRows(parentRow).OfType<PlayerUserTagRowViewModel>().ToList() : _timeline.GetRootRows().OfType<PlayerUserTagRowViewModel>().ToList());
		List<string> orderedPlayerNames = list.Select((PlayerUserTagRowViewModel k) => k.Title).Concat(new string[1] { playerTag.Text }).OrderBy<string, string>((string k) => k, NaturalStringComparer.Instance)
			.ToList();
		int orderedIndex = orderedPlayerNames.IndexOf(playerTag.Text);
		// The new player is the only one, so it goes right after the parent row. At root level it
		// goes after the rows that precede the teams.
		if (orderedPlayerNames.Count == 1)
		{
			int insertIndex = _timeline.Rows.IndexOf(parentRow) + 1;
			if (parentRow == null)
			{
				insertIndex = GetIndexOfLastRowWithoutTeam() + 1;
			}
			return insertIndex;
		}
		// When the new name sorts last, the row goes after every row under the last player row in
		// list order.
		if (orderedIndex == orderedPlayerNames.Count - 1)
		{
			return GetIndexOfLastChildRow(list[list.Count - 1]) + 1;
		}
		return _timeline.Rows.IndexOf(list.First((PlayerUserTagRowViewModel k) => k.Title == orderedPlayerNames[orderedIndex + 1]));
	}

	/// <summary>
	/// For a player without a team, the player row itself is placed alphabetically among root
	/// player rows. Any other row is placed inside that player's row, taking into account its
	/// no-team folders when present.
	/// </summary>
	protected override int GetIndexForNewRowWithPlayerWithoutTeam(RowViewModel row, EventTag playerTag, EventTag? tag = null)
	{
		if (row is PlayerUserTagRowViewModel)
		{
			return GetIndexOfPlayerRowOrderedAlphabetically(playerTag, null);
		}
		PlayerUserTagRowViewModel playerUserTagRowViewModel = _timeline.Rows.OfType<PlayerUserTagRowViewModel>().FirstOrDefault((PlayerUserTagRowViewModel r) => r.Player?.Text == playerTag?.Text && r.Team?.Text == null);
		PlayerPlayTypesNoTeamRowViewModel playerPlayTypesNoTeamRowViewModel = _timeline.GetDirectChildRows(playerUserTagRowViewModel).OfType<PlayerPlayTypesNoTeamRowViewModel>().FirstOrDefault();
		PlayerOffenseCategoryNoTeamRowViewModel playerOffenseCategoryNoTeamRowViewModel = _timeline.GetDirectChildRows(playerUserTagRowViewModel).OfType<PlayerOffenseCategoryNoTeamRowViewModel>().FirstOrDefault();
		PlayerDefenseNoTeamRowViewModel playerDefenseNoTeamRowViewModel = _timeline.GetDirectChildRows(playerUserTagRowViewModel).OfType<PlayerDefenseNoTeamRowViewModel>().FirstOrDefault();
		return GetNewRowIndexInsidePlayerRow(row, tag, null, playerUserTagRowViewModel, playerPlayTypesNoTeamRowViewModel, playerOffenseCategoryNoTeamRowViewModel, playerDefenseNoTeamRowViewModel);
	}

	/// <summary>
	/// The team row is positioned by the base helper, and untagged rows share the team row's index.
	/// Other rows are placed inside the folder resolved under the team-only row: hierarchy-ordered
	/// rows go through the ordered helper, and the rest go after the folder's last row.
	/// </summary>
	protected override int GetIndexForNewRowWithTeamWithoutPlayer(RowViewModel row, EventTag teamTag, TimelineTeamType teamType, EventTag tag = null)
	{
		if (row is TeamTagDefinitionRowViewModel row2)
		{
			return GetTeamRowIndex(row2);
		}
		TeamTagDefinitionRowViewModel teamRow = GetTeamRow(teamTag?.Text, teamType);
		TeamOnlyRowViewModel teamOnlyRow = _timeline.GetDirectChildRows(teamRow).OfType<TeamOnlyRowViewModel>().FirstOrDefault();
		RowViewModel targetFolder = TryGetParentOfTagDefinition(teamOnlyRow, row, tag);
		if (row is UntaggedRowViewModel)
		{
			return GetTeamRowIndex(teamRow);
		}
		if (row is IHierarchicalTagOrderedRow row3)
		{
			return GetIndexForNewHierarchicalTagOrderedRow(targetFolder, row3);
		}
		return GetIndexOfLastChildRow(targetFolder) + 1;
	}

	/// <summary>
	/// Mirrors the no-team case, except player rows are ordered among the team row's direct
	/// children. The player's team-specific folders are looked up to place other rows.
	/// </summary>
	protected override int GetIndexForNewRowWithTeamAndPlayer(RowViewModel row, EventTag teamTag, EventTag playerTag, TimelineTeamType teamType, EventTag? tag = null)
	{
		if (row is PlayerUserTagRowViewModel)
		{
			TeamTagDefinitionRowViewModel teamRow = GetTeamRow(teamTag?.Text, teamType);
			return GetIndexOfPlayerRowOrderedAlphabetically(playerTag, teamRow);
		}
		PlayerUserTagRowViewModel playerUserTagRowViewModel = _timeline.Rows.OfType<PlayerUserTagRowViewModel>().FirstOrDefault((PlayerUserTagRowViewModel r) => r.Player?.Text == playerTag.Text && r.Team?.Text == teamTag.Text);
		PlayerPlayTypesRowViewModel playerPlayTypesRowViewModel = _timeline.GetDirectChildRows(playerUserTagRowViewModel).OfType<PlayerPlayTypesRowViewModel>().FirstOrDefault();
		PlayerOffenseCategoryRowViewModel playerOffenseCategoryRowViewModel = _timeline.GetDirectChildRows(playerUserTagRowViewModel).OfType<PlayerOffenseCategoryRowViewModel>().FirstOrDefault();
		PlayerDefenseRowViewModel playerDefenseRowViewModel = _timeline.GetDirectChildRows(playerUserTagRowViewModel).OfType<PlayerDefenseRowViewModel>().FirstOrDefault();
		return GetNewRowIndexInsidePlayerRow(row, tag, teamTag, playerUserTagRowViewModel, playerPlayTypesRowViewModel, playerOffenseCategoryRowViewModel, playerDefenseRowViewModel);
	}

	/// <summary>
	/// Routes a row by its tag's hierarchy: play-type, offense-category and defense tags go into
	/// the player's matching folder, and everything else goes under the player row itself. The tag
	/// must be non-null because its hierarchy id is read straight away.
	/// </summary>
	private int GetNewRowIndexInsidePlayerRow(RowViewModel row, EventTag tag, EventTag? teamTag, PlayerUserTagRowViewModel playerRow, RowViewModel? playerPlayTypeRow, RowViewModel? playerOffenseCategoryRow, RowViewModel? playerDefenseRow)
	{
		RowViewModel targetFolder = null;
		if (_playTypeHierarchies.Contains(tag.TagHierarchyId))
		{
			targetFolder = TryGetParentOfTagDefinition(playerPlayTypeRow, row, tag);
			if (row is IHierarchicalTagOrderedRow row2)
			{
				return GetIndexForNewHierarchicalTagOrderedRow(targetFolder, row2);
			}
			return GetIndexOfLastChildRow(targetFolder) + 1;
		}
		if (_offenseCategoryHierarchies.Contains(tag.TagHierarchyId))
		{
			targetFolder = TryGetParentOfTagDefinition(playerOffenseCategoryRow, row, tag);
			if (row is IHierarchicalTagOrderedRow row3)
			{
				return GetIndexForNewHierarchicalTagOrderedRow(targetFolder, row3);
			}
			return GetIndexOfLastChildRow(targetFolder) + 1;
		}
		if (_defenseHierarchyId == tag.TagHierarchyId)
		{
			targetFolder = TryGetParentOfTagDefinition(playerDefenseRow, row, tag);
			if (row is IHierarchicalTagOrderedRow row4)
			{
				return GetIndexForNewHierarchicalTagOrderedRow(targetFolder, row4);
			}
			return GetIndexOfLastChildRow(targetFolder) + 1;
		}
		targetFolder = TryGetParentOfTagDefinition(playerRow, row, tag);
		if (row is IHierarchicalTagOrderedRow row5)
		{
			return GetIndexForNewHierarchicalTagOrderedRow(targetFolder, row5);
		}
		// Plain rows under the player must sit above the folder blocks, so the size of each folder
		// block is subtracted from the end position. For example, if the player's last row is at
		// 20, a play-types folder has 3 rows under it and a defense folder has 2, then 4 + 3 = 7
		// is subtracted and the index is 21 - 7 = 14.
		int folderRowCount = 0;
		if (playerPlayTypeRow != null && targetFolder is PlayerUserTagRowViewModel)
		{
			folderRowCount += 1 + _timeline.GetAllHierarchyChildRows(playerPlayTypeRow).Count();
		}
		if (playerOffenseCategoryRow != null && targetFolder is PlayerUserTagRowViewModel)
		{
			folderRowCount += 1 + _timeline.GetAllHierarchyChildRows(playerOffenseCategoryRow).Count();
		}
		if (playerDefenseRow != null && targetFolder is PlayerUserTagRowViewModel)
		{
			folderRowCount += 1 + _timeline.GetAllHierarchyChildRows(playerDefenseRow).Count();
		}
		// The subtraction is applied only when the target is the player row itself. If the tag
		// resolved to a nested folder, folderRowCount stays 0 and the row is placed after that
		// folder's last row.
		return GetIndexOfLastChildRow(targetFolder) + 1 - folderRowCount;
	}
}
