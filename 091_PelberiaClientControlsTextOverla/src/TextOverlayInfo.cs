/*
 * A metadata record stored in the same JSON array as the graphics elements, told apart from them
 * by a GraphicsElementType of TextOverlayInfo. Opt-in serialization means only the three marked
 * properties are written or read.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Pelberia.Client.Controls.TextOverlay.Legacy.GraphicLayer
{
    [JsonObject(MemberSerialization.OptIn)]
    public class TextOverlayInfo
    {
        private ShapeType _graphicsElementType;
        private string _clipEditId;
        private DateTime _lastUpdate;

        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public ShapeType GraphicsElementType
        {
            get { return _graphicsElementType; }
            set { _graphicsElementType = value; }
        }

        [JsonProperty]
        public  string ClipEditId
        {
            get { return _clipEditId; }
            set { _clipEditId = value; }
        }

        [JsonProperty]
        public DateTime LastUpdate
        {
            get { return _lastUpdate; }
            set { _lastUpdate = value; }
        }

        /// <summary>
        /// Json.NET can also build instances through this constructor, matching clipEditId by name.
        /// A type value present in the JSON then overwrites the one set here.
        /// </summary>
        public TextOverlayInfo(string clipEditId)
        {
            _graphicsElementType = ShapeType.TextOverlayInfo;
            // This is the default DateTime value, DateTime.MinValue.
            _lastUpdate = new DateTime();
            _clipEditId = clipEditId;
        }
    }
}
