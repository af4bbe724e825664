namespace Pelberia.VideoExpress.Text
{
    /// <summary>
    /// Represents a single combination of formatted text.
    /// </summary>
    public sealed class RichTextString
    {
        /// <summary>
        /// Initializes a new instance of the RichTextString class.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="bold">Indicates whether the text is bold.</param>
        public RichTextString(string text, bool bold = false)
        {
            // Null text is stored as given; ToString then returns null and Join treats it as
            // empty.
            Text = text;
            Bold = bold;
        }

        /// <summary>
        /// Gets the text.
        /// </summary>
        public string Text { get; }

        /// <summary>
        /// Gets a value indicating whether this indicates whether the text is bold.
        /// </summary>
        public bool Bold { get; }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Plain text only; bold formatting is dropped.
            return Text;
        }

        /// <summary>
        /// Converts the given text to a rich text run with no formatting.
        /// </summary>
        /// <param name="text">The text.</param>
        public static implicit operator RichTextString(string text) => new RichTextString(text);
    }
}
