/*
 * One span of text sharing a single font name, size, bold, italic, underline and color setting; a
 * paragraph holds an ordered list of these. Json.NET builds each run through the marked
 * constructor, matching every parameter to the JSON property of the same name.
 */
using Newtonsoft.Json;

namespace Pelberia.Client.Controls.TextOverlay.Legacy.GraphicLayer
{
    public class ExtendedTextElementRun
    {
        public string RunText { get; set; }
        public double RunFontSize { get; set; }
        public string RunFontName { get; set; }
        public bool IsRunFontBold { get; set; }
        public bool IsRunFontItalic { get; set; }
        public bool IsRunFontUnderlined { get; set; }
        /// <summary>
        /// The color is the local four-byte Color struct, not a platform color type.
        /// </summary>
        public Color RunFontColor { get; set; }

        [JsonConstructor]
        public ExtendedTextElementRun(string runText, double runFontSize, string runFontName, bool isRunFontBold,
            bool isRunFontItalic, bool isRunFontUnderlined, Color runFontColor)
        {
            RunText = runText;
            RunFontSize = runFontSize;
            RunFontName = runFontName;
            IsRunFontBold = isRunFontBold;
            IsRunFontItalic = isRunFontItalic;
            IsRunFontUnderlined = isRunFontUnderlined;
            RunFontColor = runFontColor;
        }
    }
}
