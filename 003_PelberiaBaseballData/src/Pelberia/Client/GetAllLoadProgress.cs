namespace Pelberia.Client
{
    /// <summary>
    /// Represents load progress.
    /// </summary>
    public readonly struct GetAllLoadProgress
    {
        /// <summary>Initializes a new instance of the <see cref="GetAllLoadProgress"/> struct.</summary>
        /// <param name="totalCount">Virtual total count (prediction).</param>
        /// <param name="totalTaken">Total taken (actual).</param>
        /// <param name="currentTaken">Just taken in the latest transaction.</param>
        public GetAllLoadProgress(int totalCount, int totalTaken, int currentTaken)
        {
            TotalCount = totalCount;
            TotalTaken = totalTaken;
            CurrentTaken = currentTaken;
        }

        /// <summary>
        /// Gets the virtual total count (prediction).
        /// </summary>
        /// <value>
        /// The total count.
        /// </value>
        public int TotalCount { get; }

        /// <summary>
        /// Gets the total taken (actual).
        /// </summary>
        /// <value>
        /// The total taken.
        /// </value>
        public int TotalTaken { get; }

        /// <summary>
        /// Gets the taken value in the latest transaction.
        /// </summary>
        /// <value>
        /// The current taken.
        /// </value>
        public int CurrentTaken { get; }
    }
}
