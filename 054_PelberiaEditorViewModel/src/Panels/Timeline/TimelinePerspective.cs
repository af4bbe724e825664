/*
 * Plain data for a timeline perspective: a settable sequence of row definitions, each with a
 * title, a level defaulting to 0, and an Identity that the constructor leaves unset.
 */
using System.Collections.Generic;

namespace Pelberia.Editor.ViewModel.Panels.Timeline;

public class TimelinePerspective
{
    public IEnumerable<PerspectiveRowDefinition> RowDefinitions { get; set; }
}

public class PerspectiveRowDefinition
{
    public PerspectiveRowDefinition(string title, ushort level = 0)
    {
        Title = title;
        Level = level;
    }

    public string Title { get; set; }
    public string Identity { get; set; }
    public ushort Level { get; set; }
}

public abstract class TimelinePerspectiveBase
{
}
