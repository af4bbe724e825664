namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// Classifies a pickoff event by base and outcome.
    /// </summary>
    public enum PickoffType
    {
        None = 0,

        Unknown,

        /// <summary>
        /// Grouped by base, then by outcome: first base uses 2–4, second 5–7, third 8–10.
        /// </summary>
        Pickoff1B,

        PickoffAttempt1B,

        PickoffError1B,

        Pickoff2B,

        PickoffAttempt2B,

        PickoffError2B,

        Pickoff3B,

        PickoffAttempt3B,

        PickoffError3B,
    }
}
