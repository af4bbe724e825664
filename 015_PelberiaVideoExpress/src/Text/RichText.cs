using System.Collections.Generic;

namespace Pelberia.VideoExpress.Text
{
    /// <summary>
    /// Represents multiple lines of rich text.
    /// </summary>
    public sealed class RichText
    {
        /// <summary>
        /// A single line exists for every string, even a null one; the params constructor can leave
        /// the list empty.
        /// </summary>
        private readonly List<RichTextLine> _lines = new List<RichTextLine>();

        /// <summary>
        /// Initializes a new instance of the RichText class.
        /// </summary>
        /// <param name="text">The text.</param>
        public RichText(string text)
        {
            // The string becomes one unformatted line with a single run.
            _lines.Add(new RichTextLine(text));
        }

        /// <summary>
        /// Initializes a new instance of the RichText class.
        /// </summary>
        /// <param name="items">The lines.</param>
        public RichText(params RichTextLine[] items)
        {
            _lines.AddRange(items);
        }

        /// <summary>
        /// Gets the lines that comprise this rich text.
        /// </summary>
        public IEnumerable<RichTextLine> Lines => _lines;

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Lines are joined with spaces, not line breaks, so the plain text reads as one line.
            return string.Join(" ", _lines);
        }

        /// <summary>
        /// Converts the given text to a rich text with no formatting.
        /// </summary>
        /// <param name="text">The text.</param>
        public static implicit operator RichText(string text) => new RichText(text);
    }
}
