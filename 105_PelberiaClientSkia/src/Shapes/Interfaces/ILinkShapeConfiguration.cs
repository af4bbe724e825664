/*
 * Link configuration that names its two end shapes and its link type. It adds or removes ids in
 * those shapes' configurations and reports whether mutual links of the same type are allowed.
 */
using Pelberia.Client.Skia.Shapes.Abstraction.Link;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface ILinkShapeConfiguration : ILineBaseShapeConfiguration, IBorderWithAllColorsShapeConfiguration
{
    ILinkableShape FromShape { get; set; }
    ILinkableShape ToShape { get; set; }
    LinkType LinkType { get; set; }
    bool AllowsMutualLinkOfSameType { get; }
    void AddIdsToShapeConfigs();
    void RemoveIdsFromShapeConfigs();
}
