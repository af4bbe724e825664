namespace LanvaLix.Operations
{
    /// <summary>
    /// An enumeration defining different results of 'Encoding Validation' on a game
    /// </summary>
    public enum GameEncodingValidationResult
    {
        /// <summary>
        /// Validation Successful and Game is eligible for encoding
        /// </summary>
        Ready = 0,

        /// <summary>
        /// Game has already started
        /// </summary>
        StartedLate = 1,

        /// <summary>
        /// Game has some logging activity
        /// </summary>
        HasLoggingActivity = 2,

        /// <summary>
        /// Game has basketball logging v1 chain associated with it
        /// </summary>
        HasBasketballLoggingv1Chain = 3,

        /// <summary>
        /// Game has manually assigned basketball v1 chain, that's not abandoned yet
        /// </summary>
        HasManualAssignmentBasketballLoggingv1Chain = 4
    }
}
