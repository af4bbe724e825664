namespace LanvaLix.Operations
{
    /// <summary>
    /// An enumeration defining set top box device type
    /// </summary>
    public enum StbDeviceType
    {
        /// <summary>
        /// Unknown device type
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// DirectTv
        /// </summary>
        DirecTv = 1,

        /// <summary>
        /// Roku
        /// </summary>
        Roku = 2,

        /// <summary>
        /// Dish
        /// </summary>
        Dish = 3,

        /// <summary>
        /// WebStream
        /// </summary>
        WebStream = 4,

        /// <summary>
        /// Other
        /// </summary>
        Other = 5,

        /// <summary>
        /// VM Stream
        /// </summary>
        VM = 6
    }
}
