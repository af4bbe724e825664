using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.PrimaryDefenders
{
    /// <summary>
    /// Represents state of <see cref="PrimaryDefendersFilter"/>.
    /// </summary>
    public class PrimaryDefendersState : FilterFacetGroupState<HeatMapShot>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PrimaryDefendersState"/> class.
        /// </summary>
        /// <param name="filter">The filter.</param>
        public PrimaryDefendersState(PrimaryDefendersFilter filter)
            : base(filter)
        {
        }
    }
}
