/*
 * Holds a three-state enable or disable setting for canvas elements and a contract for shapes
 * carrying a settable tag list.
 */
using System.Collections.Generic;

namespace Pelberia.Client.Controls.Tagging.ViewModels;

public enum ForceDisabledState
{
    EnableAll,

    DisableAll,

    DisableLabelsWithoutOutput
}

public interface IShapeTagConfiguration
{
    IEnumerable<TagDefinitionViewModel> Tags { get; set; }
}
