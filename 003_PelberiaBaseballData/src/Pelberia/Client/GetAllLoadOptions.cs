namespace Pelberia.Client
{
    /// <summary>
    /// Options for current dataload.
    /// </summary>
    public readonly struct GetAllLoadOptions
    {
        /// <summary>Initializes a new instance of the <see cref="GetAllLoadOptions"/> struct.</summary>
        /// <param name="skip">Amount of records to skip.</param>
        /// <param name="take">Amount of records to take.</param>
        public GetAllLoadOptions(int skip, int take)
        {
            Skip = skip;
            Take = take;
        }

        /// <summary>
        /// Gets a amount of records to skip.
        /// </summary>
        /// <value>
        /// The skip.
        /// </value>
        public int Skip { get; }

        /// <summary>
        /// Gets a amount of records to take.
        /// </summary>
        /// <value>
        /// The take.
        /// </value>
        public int Take { get; }
    }
}
