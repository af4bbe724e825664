using System;
using ReactiveUI;

namespace Pelberia.Core.HeatMap
{
    /// <summary>
    /// Defines a row of cells that owns a collection of cells
    /// </summary>
    public class HMGridRow : HMGridDefinitionBase
    {
      
        /// <summary>
        /// Creates a new row
        /// </summary>
        /// <param name="owner">Owner of the row</param>
        /// <param name="index">Index of the row</param>
        public HMGridRow(IHMGrid owner, int index)
            : base(owner, index)
        {
            // Owner.Cells must already exist. The view updates live as cells are added, and keeps
            // only the cells whose Row is this exact instance.
            Cells = owner.Cells.CreateDerivedCollection<HMCell, HMCell>(x => x, c => c.Row == this);
        }
    }
}
