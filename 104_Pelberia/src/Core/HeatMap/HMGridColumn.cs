using System;
using ReactiveUI;

namespace Pelberia.Core.HeatMap
{
    /// <summary>
    /// Defines a column of cells that owns a collection of cells
    /// </summary>
    public class HMGridColumn : HMGridDefinitionBase
    {

        /// <summary>
        /// Creates a new column
        /// </summary>
        /// <param name="owner">Owner of the column</param>
        /// <param name="index">Index of the column</param>
        public HMGridColumn(IHMGrid owner, int index)
            : base(owner, index)
        {
            // Owner.Cells must already exist. This view keeps only the cells whose Column is this
            // exact instance.
            Cells = owner.Cells.CreateDerivedCollection<HMCell, HMCell>(x => x, c => c.Column == this);
        }

    }
}
