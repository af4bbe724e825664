using System.Collections.Generic;

namespace Pelberia.VideoExpress.Text
{
    /// <summary>
    /// Represents a single line of rich text.
    /// </summary>
    public sealed class RichTextLine
    {
        /// <summary>
        /// Holds the formatted runs in their display order.
        /// </summary>
        private readonly List<RichTextString> _items = new List<RichTextString>();

        /// <summary>
        /// Initializes a new instance of the RichTextLine class.
        /// </summary>
        /// <param name="text">The text.</param>
        public RichTextLine(string text)
        {
            _items.Add(new RichTextString(text));
        }

        /// <summary>
        /// Initializes a new instance of the RichTextLine class.
        /// </summary>
        /// <param name="items">The text.</param>
        public RichTextLine(params RichTextString[] items)
        {
            // Runs are kept exactly as passed; nothing is added between them.
            _items.AddRange(items);
        }

        /// <summary>
        /// Gets the formatting runs within this line of rich text.
        /// </summary>
        public IEnumerable<RichTextString> Items => _items;

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Runs are joined with a space, so "a" and "b" give "a b" even when the runs were
            // written to sit next to each other.
            return string.Join(" ", _items);
        }

        /// <summary>
        /// Converts the given text to a rich text line with no formatting.
        /// </summary>
        /// <param name="text">The text.</param>
        public static implicit operator RichTextLine(string text) => new RichTextLine(text);
    }
}
