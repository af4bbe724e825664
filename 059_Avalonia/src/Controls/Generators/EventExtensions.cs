namespace Avalonia.Controls.Generators
{
    /// <summary>
    /// Events extensions helper class
    /// </summary>
    public static class EventExtensions
    {
        /// <summary>
        /// Expose an IItemContainerGenerator from a source as the RxIItemContainerGeneratorEvents type
        /// for access to the event helpers
        /// </summary>
        /// <param name="item">An IItemContainerGenerator object</param>
        /// <returns>RxIItemContainerGeneratorEvents event helper type</returns>
        public static RxIItemContainerGeneratorEvents Events(this IItemContainerGenerator item)
        {
            // Overload resolution goes by static type, so a concrete generator typed as the
            // interface gets the interface wrapper.
            return new RxIItemContainerGeneratorEvents(item);
        }


        /// <summary>
        /// Expose an ItemContainerGenerator from a source as the RxItemContainerGeneratorEvents type
        /// for access to the event helpers
        /// </summary>
        /// <param name="item">An ItemContainerGenerator object</param>
        /// <returns>RxItemContainerGeneratorEvents event helper type</returns>
        public static RxItemContainerGeneratorEvents Events(this ItemContainerGenerator item)
        {
            // A concrete generator typed as ItemContainerGenerator gets this overload and its
            // wrapper.
            return new RxItemContainerGeneratorEvents(item);
        }


        /// <summary>
        /// Expose an TreeContainerIndex from a source as the RxTreeContainerIndexEvents type
        /// for access to the event helpers
        /// </summary>
        /// <param name="item">An TreeContainerIndex object</param>
        /// <returns>RxTreeContainerIndexEvents event helper type</returns>
        public static RxTreeContainerIndexEvents Events(this TreeContainerIndex item)
        {
            // Each call returns a new wrapper, so holding one and reusing it avoids building the
            // same wrapper again.
            return new RxTreeContainerIndexEvents(item);
        }
    }
}
