using System;

namespace LanvaLix.Operations.GameWorkQueue
{
    /// <summary>
    /// An enumeration defining ops asset count types
    /// </summary>
    public enum AssetCountType
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,

        /// <summary>
        /// Single asset only
        /// </summary>
        SingleAssetOnly = 1,

        /// <summary>
        /// Multi asset only
        /// </summary>
        MultiAssetOnly = 2
    }
}
