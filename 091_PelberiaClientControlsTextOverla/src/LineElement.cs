using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Pelberia.Client.Controls.TextOverlay.Legacy.GraphicLayer
{
    /// <summary>
    /// Line element.
    /// </summary>
    public class LineElement : GraphicsElement
    {
        #region

        /// <summary>
        /// Gets or sets line type
        /// </summary>
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public LineElementTypes LineElementType { get; set; }

        /// <summary>
        /// Gets or sets first point of line
        /// </summary>
        [JsonProperty]
        public Point StartPoint { get; set; }

        /// <summary>
        /// Gets or sets end point of line 
        /// </summary>
        [JsonProperty]
        public Point EndPoint { get; set; }

        /// <summary>
        /// Gets or sets middle bezier point of line 
        /// </summary>
        [JsonProperty]
        public Point MiddleBezierPoint { get; set; }

        /// <summary>
        /// Flag whether middle bezier point is defined
        /// </summary>
        [JsonProperty]
        public bool IsMiddleBezierPointDefined { get; set; }

        /// <summary>
        /// Unlike the other enums, this has no string converter, so it is saved as a number and
        /// member order matters.
        /// </summary>
        [JsonProperty]
        public LineArrowTypes BeginArrowType { get; set; }

        /// <summary>
        /// Saved as a number, like BeginArrowType.
        /// </summary>
        [JsonProperty]
        public LineArrowTypes EndArrowType { get; set; }
        #endregion
    }
}
