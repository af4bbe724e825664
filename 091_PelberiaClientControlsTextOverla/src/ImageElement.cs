using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Pelberia.Client.Controls.TextOverlay.Legacy.GraphicLayer
{
    /// <summary>
    /// Image element
    /// </summary>
    public class ImageElement : GraphicsElement
    {
        /// <summary>
        /// Gets or sets image bytes
        /// </summary>
        [JsonProperty]
        public byte[] ImageBytes { get; set; }

        /// <summary>
        /// Gets or sets ImageElementData of ImageElement
        /// </summary>
        [JsonProperty]
        public ImageElementData ImageData { get; set; }

        /// <summary>
        /// Pixel size stored next to the image. It is not checked against ImageBytes.
        /// </summary>
        [JsonProperty]
        public int ImagePixelWidth { get; set; }

        /// <summary>
        /// Pixel height, not checked against ImageBytes.
        /// </summary>
        [JsonProperty]
        public int ImagePixelHeight { get; set; }

        /// <summary>
        /// Gets or sets Stretch behavior for image
        /// </summary>
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public Stretch ImageStretch { get; set; }
    }

    /// <summary>
    /// Saved by name on ImageElement, so member names are part of the format.
    /// </summary>
    public enum Stretch
    {
        None,
        Fill,
        Uniform,
        UniformToFill
    }
}
