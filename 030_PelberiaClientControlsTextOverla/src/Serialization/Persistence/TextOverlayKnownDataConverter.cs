/*
 * Creation converter for shape configurations whose type resolver scans only the assembly holding
 * DashedRectangleShapeConfiguration for types marked with TextOverlayTypeIdAttribute; a
 * configuration type outside it cannot be keyed.
 */
using Newtonsoft.Json;
using Pelberia.Client.Serialization;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Shapes.ViewModels;

namespace Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;

public class TextOverlayKnownDataConverter : JsonCreationConverter<IShapeConfiguration>
{
    public TextOverlayKnownDataConverter(JsonSerializerSettings settings) : base(
        new TextOverlayModeBylTypeIdResolver<IShapeConfiguration>([typeof(DashedRectangleShapeConfiguration).Assembly]),
        settings)
    {
    }
}
