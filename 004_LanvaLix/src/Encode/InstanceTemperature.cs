namespace LanvaLix.Encode
{
    /// <summary>
    /// An enumeration defining instance temperatures
    /// </summary>
    public enum InstanceTemperature
    {
        /// <summary>
        /// When instance was just created and not ready
        /// </summary>
        Heating,

        /// <summary>
        /// When instance is ready to take jobs immediatelly
        /// </summary>
        Hot,

        /// <summary>
        /// When instance is about to shutdown
        /// </summary>
        Cooling,

        /// <summary>
        /// When instance is just shutdown
        /// </summary>
        Cold,
    }
}
