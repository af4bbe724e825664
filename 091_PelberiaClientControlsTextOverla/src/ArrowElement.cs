/*
 * Adds an arrow variant to the common graphics element, stored in JSON by enum name, not number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Pelberia.Client.Controls.TextOverlay.Legacy.GraphicLayer
{
    public class ArrowElement : GraphicsElement
    {
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public ArrowElementTypes ArrowElementType { get; set; }
    }
}
