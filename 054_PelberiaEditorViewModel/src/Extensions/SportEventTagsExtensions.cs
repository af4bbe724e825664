using System.Collections.Generic;
using System.Linq;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Extensions;

/// <summary>
/// Splits a clip's tags into the sport's event tags (SportEventTag, with player and team) and all
/// other tags (user and hierarchy tags).
/// </summary>
public static partial class SportEventTagsExtensions
{
    public static IEnumerable<SportEventTag> GetSportEventTags(this IEnumerable<EventTag> tags) => tags.OfType<SportEventTag>();

    public static IEnumerable<EventTag> GetNonSportEventTags(this IEnumerable<EventTag> tags) => tags.Where(t => t is not SportEventTag);
}
