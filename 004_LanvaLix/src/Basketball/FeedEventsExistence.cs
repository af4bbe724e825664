namespace LanvaLix.Basketball
{
    /// <summary>
    /// Indicates whether or not there are any feed events that match the filtration request
    /// </summary>
    public class FeedEventsExistence
    {

        /// <summary>
        /// True when at least one feed event matches, without returning the events themselves.
        /// </summary>
        public bool Any { get; set; }

    }
}
