/*
 * Extracts team, play-type and play-call labels from a set of event tags by filtering on tag
 * hierarchy ids, and returns the distinct tag texts as arrays. InHierarchy is the shared filter;
 * GetTeams adds defense skipping and away-then-home ordering, and the skip-parents variants match
 * tags to flattened tag definitions so that any tag that is the parent of another matched tag is
 * dropped.
 */
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Editor.Model.Enums;
using LanvaLix;
using LanvaLix.Sport;
using LanvaLix.Tagging;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Editor.Model.Extensions
{
	public static class EventTagExtensions
	{

		/// <summary>
		/// Returns true if this instance has an Id value
		/// </summary>
		public static bool HasId(this EventTag tag)
		{
			return tag.Id != null;
		}


		public static string[] GetTeams(this IEnumerable<EventTag> tags, GameRef game, IEnumerable<string> teamHierarchyIds, TeamsTagOptions teamsTagOptions)
		{
			var defenseTeam = tags.OfType<SportEventTag>()
				.Where(x => x.PossessionType == PossessionType.Defense && x.TeamTagText is not null)
				.Select(x => x.TeamTagText)
				.FirstOrDefault();

			// && binds tighter than ||, so None keeps every team tag, SkipDefense drops tags whose
			// text equals the defending team's, and any other option keeps none. Example: texts A,
			// B, C with away B and home A come out as B, A, C.
			return tags.InHierarchy(teamHierarchyIds)
				.Where(t => teamsTagOptions == TeamsTagOptions.None || teamsTagOptions == TeamsTagOptions.SkipDefense && (defenseTeam == null || !string.Equals(t.Text, defenseTeam)))
				.Select(t => (order: t.GetRelativeTeamOrder(game?.AwayTeam, game?.HomeTeam), tag: t))
				.OrderBy(x => x.order)
				.Select(x => x.tag.Text)
				.Distinct()
				.ToArray();
		}

		public static int GetRelativeTeamOrder(this EventTag tag, TeamRef awayTeam, TeamRef homeTeam)
		{
			if (awayTeam != null && string.Equals(awayTeam.FullName, tag.Text)) return 0;
			if (homeTeam != null && string.Equals(homeTeam.FullName, tag.Text)) return 1;
			return 2;
		}

		public static IEnumerable<EventTag> InHierarchy(this IEnumerable<EventTag> tags, IEnumerable<string> hierarchyIds)
		{
			return tags.Where(t => hierarchyIds.Contains(t.TagHierarchyId));
		}

		public static string[] GetPlayTypes(this IEnumerable<EventTag> tags, IEnumerable<string> playTypeHierarchyIds)
		{
			return tags.InHierarchy(playTypeHierarchyIds).Select(x => x.Text).Distinct().ToArray();
		}

		public static IEnumerable<EventTag> GetPlayTypeTagsSkipParents(this IEnumerable<EventTag> tags, IEnumerable<TagDefinition> playTypeFlattenHierarchy)
		{
			var playTypeHierarchyIds = playTypeFlattenHierarchy.Select(x => x.HierarchyId).Distinct().ToArray();

			var eventTagEventTagTagDefinitions = tags.InHierarchy(playTypeHierarchyIds)
				.Select(eventTag =>
				{
					return (eventTag, tagDefinition: playTypeFlattenHierarchy.FirstOrDefault(td => td.Id == eventTag.NodeId));
				}).ToArray();

			// Example: a Run tag whose definition has parent Offense, together with an Offense
			// tag, leaves only Run. Tags with no matching definition give a null id, which this
			// set never holds, so they are kept.
			var allParentIds = eventTagEventTagTagDefinitions.Where(x => !string.IsNullOrEmpty(x.tagDefinition?.ParentId)).Select(x => x.tagDefinition.ParentId).ToHashSet();

			return eventTagEventTagTagDefinitions.Where(x => !allParentIds.Contains(x.tagDefinition?.Id)).Select(x => x.eventTag);
		}

		public static string[] GetPlayTypesSkipParents(this IEnumerable<EventTag> tags, IEnumerable<TagDefinition> playTypeFlattenHierarchy)
		{
			return tags.GetPlayTypeTagsSkipParents(playTypeFlattenHierarchy).Select(x => x.Text).Distinct().ToArray();
		}

		public static string[] GetPlayCalls(this IEnumerable<EventTag> tags, IEnumerable<string> playCallHierarchyIds)
		{
			return tags.InHierarchy(playCallHierarchyIds).Select(x => x.Text).Distinct().ToArray();
		}
	}
}
