using Newtonsoft.Json;

namespace Pelberia.Client.Controls.TextOverlay.Legacy.GraphicLayer
{
    /// <summary>
    /// Text element. Its plain text and font fields stay as a fallback when ExtendedElementText is
    /// absent.
    /// </summary>
    public class TextElement : GraphicsElement
    {
        /// <summary>
        /// Gets or sets text in element
        /// </summary>
        [JsonProperty]
        public string ElementText { get; set; }

        /// <summary>
        /// Gets or sets the extended element text properties
        /// Should exist if the text is bold / italic / various font (has different runs)
        /// If exists, will be used for text display instead of ElementText, FontName and FontSize
        /// </summary>
        [JsonProperty]
        public ExtendedTextElementText ExtendedElementText { get; set; }

        /// <summary>
        /// Gets or sets font name of text
        /// </summary>
        [JsonProperty]
        public string ElementFontName { get; set; }

        /// <summary>
        /// Gets or sets font size of text
        /// </summary>
        [JsonProperty]
        public double ElementFontSize { get; set; }

        /// <summary>
        /// Gets or sets whether font is bold
        /// </summary>
        [JsonProperty]
        public bool IsElementFontBold { get; set; }

        /// <summary>
        /// Gets or sets whether font is italic
        /// </summary>
        [JsonProperty]
        public bool IsElementFontStyleItalic { get; set; }

        /// <summary>
        /// Gets or sets whether font is underlined
        /// </summary>
        [JsonProperty]
        public bool IsElementTextUnderlined { get; set; }

        /// <summary>
        /// Gets or sets whether text is wrapped
        /// </summary>
        [JsonProperty]
        public bool IsTextWrapped { get; set; }
    }
}
