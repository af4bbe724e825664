using ReactiveUI;
using System.Diagnostics;

namespace Pelberia.Core.HeatMap
{
    /// <summary>
    /// Defines a base class for an object that owns a collection of HM cells
    /// </summary>
    /// <remarks>
    /// This class is designed only for use in the application and not designed for third party extension. It will be locked down in the next
    /// revision. It is left in the public API for potential debugging purposes
    /// </remarks>
    /// <remarks>
    /// This base class is playing around with the template method pattern to facilitate a lot of assistence from the consumer
    /// </remarks>
    [DebuggerDisplay("{GetType().Name} Index={Index}, Cells.Count={Cells.Count}")]
    public class HMGridDefinitionBase
    {
        /// <summary>
        /// Gets the index of the row/col in the collection
        /// </summary>
        public int Index { get; }
        
        /// <summary>
        /// Gets the owner of the collection
        /// </summary>
        public IHMGrid Owner { get; }

        /// <summary>
        /// Gets the collection of cells that this object wraps
        /// </summary>
        public IReadOnlyReactiveList<HMCell> Cells { get; protected set; }

        /// <summary>
        /// Creates a new HMGridDefinitionBase
        /// </summary>
        /// <param name="owner">Owner of this object</param>
        /// <param name="index">Index of the column/row</param>
        public HMGridDefinitionBase(IHMGrid owner, int index)
        {
            // The index is fixed for the object's lifetime, and the Cells filters in derived types
            // depend on this object's identity.
            Index = index;
            Owner = owner;
        }

    }
}
