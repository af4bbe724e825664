/*
 * A rectangle or ellipse element; the deserializer picks these by GraphicsElementType, separate
 * from ShapeElementType.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Pelberia.Client.Controls.TextOverlay.Legacy.GraphicLayer
{
    public class ShapeElement : GraphicsElement
    {
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public ShapeType ShapeElementType { get; set; }
    }
}
