using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Pelberia.Client.Controls.TextOverlay.Legacy.GraphicLayer
{
    /// <summary>
    /// Opt-in serialization: only members marked JsonProperty are read or written, and derived
    /// types must mark their own members.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class GraphicsElement
    {
        private ShapeType _graphicsElementType;

        #region
        /// <summary>
        /// The type tag that the importer filters on. It is stored as the enum name, so renaming a
        /// ShapeType member breaks older data.
        /// </summary>
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public ShapeType GraphicsElementType
        {
          get { return _graphicsElementType; }
          set { _graphicsElementType = value; }
        }

        /// <summary>
        /// Gets or sets a maximum possible point for the element
        /// </summary>
        [JsonProperty]
        public Point CanvasMaxPoint { get; set; }

        /// <summary>
        /// Gets or sets time element starts to be drawn
        /// </summary>
        [JsonProperty]
        public DateTime InTime { get; set; }

        /// <summary>
        /// Gets or sets count of seconds since element InTime when element will be removed
        /// </summary>
        [JsonProperty]
        public DateTime DurationTime { get; set; }

        /// <summary>
        /// Gets or sets color of element        
        /// </summary>
        [JsonProperty]
        public ElementColor SelectedColor { get; set; }

        /// <summary>
        /// Gets or sets Thickness of border of element
        /// </summary>
        [JsonProperty]
        public double ElementStrokeThickness { get; set; }

        /// <summary>
        /// Gets or sets stroke color of element
        /// </summary>
        [JsonProperty]
        public ElementColor ElementStrokeColor { get; set; }

        /// <summary>
        /// Gets or sets text color of element
        /// </summary>
        [JsonProperty]
        public ElementColor ElementTextColor { get; set; }

        /// <summary>
        /// Gets or sets stroke line type
        /// </summary>
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public StrokeTypes ElementStrokeType { get; set; }

        /// <summary>
        /// Gets or sets element horizontal alignment
        /// </summary>
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public HorizontalAlignments ElementHorizontalAlignment { get; set; }

        /// <summary>
        /// Gets or sets element vertical alignment
        /// </summary>
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public VerticalAlignments ElementVerticalAlignment { get; set; }

        /// <summary>
        /// Gets or sets transparency of element
        /// </summary>
        [JsonProperty]
        public double ElementTransparency { get; set; }

        /// <summary>
        /// Gets or sets X coordinate of element
        /// </summary>
        [JsonProperty]
        public double ElementX { get; set; }

        /// <summary>
        /// Gets or sets Y coordinate of element
        /// </summary>
        [JsonProperty]
        public double ElementY { get; set; }

        /// <summary>
        /// Gets or sets element width
        /// </summary>
        [JsonProperty]
        public double ElementWidth { get; set; }

        /// <summary>
        /// Gets or sets element height
        /// </summary>
        [JsonProperty]
        public double ElementHeight { get; set; }

        /// <summary>
        /// Gets or sets element angle
        /// </summary>
        [JsonProperty]
        public double ElementRotationAngle { get; set; }

        /// <summary>
        /// Gets or sets element angle (for export)
        /// </summary>
        [JsonProperty]
        public double ExportElementRotationAngle { get; set; }

        /// <summary>
        /// Gets or sets X coordinate of element (for export)
        /// </summary>
        [JsonProperty]
        public double ExportElementX { get; set; }

        /// <summary>
        /// Gets or sets Y coordinate of element (for export)
        /// </summary>
        [JsonProperty]
        public double ExportElementY { get; set; }

        /// <summary>
        /// Gets or sets order id for element
        /// </summary>
        [JsonProperty]
        public int OrderId { get; set; }

        /// <summary>
        /// Gets or sets additional textElement Transparency property
        /// </summary>
        [JsonProperty]
        public Byte TextTransparency { get; set; }

        /// <summary>
        /// Auto-pause settings are read and written as plain values. No rule between them is
        /// enforced here.
        /// </summary>
        [JsonProperty]
        public bool AutoPauseEnabled { get; set; }

        /// <summary>
        /// Kept apart from AutoPauseEnabled. No check ties the two together.
        /// </summary>
        [JsonProperty]
        public bool DismissAfterAutoPause { get; set; }

        /// <summary>
        /// Stored as an int. No unit or range is enforced here.
        /// </summary>
        [JsonProperty]
        public int AutoPauseDuration { get; set; }

        /// <summary>
        /// Kept independently of InTime and DurationTime.
        /// </summary>
        [JsonProperty]
        public bool DisplayForFullClip { get; set; }
        #endregion
    }
}
