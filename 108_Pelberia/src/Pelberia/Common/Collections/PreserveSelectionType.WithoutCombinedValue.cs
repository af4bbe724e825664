using System;

namespace Pelberia.Common.Collections
{
    /// <summary>
    /// The values are flags and can be combined. ResetBeforeLoad | SetAfterLoad clears the
    /// selection during the load and restores it afterward.
    /// </summary>
    [Flags]
    public enum PreserveSelectionType
    {
        /// <summary>
        /// The selection will not be touched by the load.
        /// </summary>
        None = 0b_0000,

        /// <summary>
        /// The selection will be setted to the default value/null before load.
        /// </summary>
        ResetBeforeLoad = 0b_0001,

        /// <summary>
        /// The selection will be preserved, the current selected value will be the same after load.
        /// </summary>
        SetAfterLoad = 0b_0010
    }
}
