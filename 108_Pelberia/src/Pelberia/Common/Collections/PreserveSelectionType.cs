using System;

namespace Pelberia.Common.Collections
{
    /// <summary>
    /// Type of preserving when selection should be restored after loading collection.
    /// </summary>
    [Flags]
    public enum PreserveSelectionType
    {
        None = 0,

        /// <summary>
        /// Selection should be reset (to default) before new collection is loading
        /// </summary>
        ResetBeforeLoad = 1 << 0,

        /// <summary>
        /// Selection should be set after collection was loaded    
        /// </summary>
        SetAfterLoad = 1 << 1,

        /// <summary>
        /// Selection should be reset before new collection is loading and 
        /// should be set after collection was loaded
        /// </summary>
        ResetAndSetAfterLoad = ResetBeforeLoad | SetAfterLoad
    }
}
