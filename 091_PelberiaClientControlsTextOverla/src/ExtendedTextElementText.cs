/*
 * Top level of the styled text model: a list of paragraphs, each a list of runs, filled by
 * Json.NET through the constructor.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Pelberia.Client.Controls.TextOverlay.Legacy.GraphicLayer
{
    public class ExtendedTextElementText
    {
        public List<ExtendedTextElementParagraph> TextParagraphs { get; set; }

        [JsonConstructor]
        public ExtendedTextElementText(List<ExtendedTextElementParagraph> textParagraphs)
        {
            TextParagraphs = textParagraphs;
        }
    }
}
