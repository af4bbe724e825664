using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.Panels.Timeline;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.Perspectives;

internal partial class PlayersHierarchyTimelineBridgeAssistant
{
	/// <summary>
	/// One row per player of the tags (a player tag, or the player a sport tag names), in natural
	/// name order, under the team when one is given: the player's clips on the player row, then the
	/// player's stat rows (with the play type, offense category and defense folders).
	/// </summary>
	private List<CustomerClipIncidentViewModel> AddPlayerRows(CustomerClipRowBaseViewModel[] clips, List<EventTag> tags,
		Func<EventTag, bool> tagsSelector, AppliedTimelineFilters filters, TimelineTeamType teamType,
		EventTag? teamTag = null, EventTag[]? teamTags = null)
	{
		var incidents = new List<CustomerClipIncidentViewModel>();
		string teamText = teamTag?.Text ?? (teamTag as SportEventTag)?.TeamTagText;
		var playerHierarchyId = _playerHierarchies.FirstOrDefault();

		var playerTags = tags.Where(t => t is not SportEventTag && _playerHierarchies.Contains(t.TagHierarchyId))
			.Concat(tags.OfType<SportEventTag>().Where(st => !string.IsNullOrEmpty(st.PlayerTagText))
				.Select(st => new EventTag { Text = st.PlayerTagText, NodeId = st.PlayerNodeId, TagHierarchyId = playerHierarchyId }))
			.Where(t => !string.IsNullOrEmpty(t.Text))
			.GroupBy(t => t.Text, StringComparer.OrdinalIgnoreCase)
			.Select(g => g.First())
			.OrderBy(t => t.Text, NaturalStringComparer.Instance)
			.ToList();

		foreach (var playerTag in playerTags)
		{
			var playerClips = clips
				.Where(c => c.GetIsClipIncluded(teamText, _teamHierarchies, playerTag.Text, _playerHierarchies, false, tagsSelector))
				.Distinct()
				.ToArray();
			if (playerClips.Length == 0)
				continue;

			var playerRow = GetCreatePlayerTimelineRow(playerTag, teamType, teamTag);
			foreach (var clip in playerClips)
			{
				var sourceTag = clip.Tags.FirstOrDefault(t => t is SportEventTag st
					? string.Equals(st.PlayerTagText, playerTag.Text, StringComparison.OrdinalIgnoreCase)
					: _playerHierarchies.Contains(t.TagHierarchyId) && string.Equals(t.Text, playerTag.Text, StringComparison.OrdinalIgnoreCase));
				incidents.Add(GetCreateIncident(clip, playerRow, sourceTag));
			}

			// The player's stat rows: the sport tags of this player and the clips' other tags that
			// name neither a player nor a team.
			var playerStatTags = tags.Where(t => t is SportEventTag st
					? string.Equals(st.PlayerTagText, playerTag.Text, StringComparison.OrdinalIgnoreCase)
					: !_playerHierarchies.Contains(t.TagHierarchyId) && !_teamHierarchies.Contains(t.TagHierarchyId) &&
					  playerClips.Any(c => c.Tags.Contains(t)))
				.Except(teamTags ?? [])
				.ToList();
			incidents.AddRange(AddStatRows(playerClips, playerStatTags, tagsSelector, teamType, teamTag, playerTag));
		}

		return incidents;
	}
}
