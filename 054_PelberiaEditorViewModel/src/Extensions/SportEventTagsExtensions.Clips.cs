using System.Collections.Generic;
using Pelberia.Editor.ViewModel.Panels;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Extensions;

/// <summary>
/// The same split over a clip row's tags.
/// </summary>
public static partial class SportEventTagsExtensions
{
    public static IEnumerable<SportEventTag> GetSportEventTags(this CustomerClipRowBaseViewModel clip) => clip.Tags.GetSportEventTags();

    public static IEnumerable<EventTag> GetNonSportEventTags(this CustomerClipRowBaseViewModel clip) => clip.Tags.GetNonSportEventTags();
}
