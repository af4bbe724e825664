/*
 * One paragraph of styled text, as an ordered list of runs that Json.NET fills through the marked
 * constructor.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Pelberia.Client.Controls.TextOverlay.Legacy.GraphicLayer
{
    public class ExtendedTextElementParagraph
    {
        public List<ExtendedTextElementRun> ParagraphRuns { get; set; }

        [JsonConstructor]
        public ExtendedTextElementParagraph(List<ExtendedTextElementRun> paragraphRuns)
        {
            ParagraphRuns = paragraphRuns;
        }
    }
}
