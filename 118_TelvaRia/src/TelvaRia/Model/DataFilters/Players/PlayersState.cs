/*
 * Passes a PlayersFilter to FilterFacetGroupState and adds no members of its own;
 * PlayersFilter.GetState returns this type.
 */
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.Players
{
    public class PlayersState
        : FilterFacetGroupState<HeatMapShot>
    {
        public PlayersState( PlayersFilter filter )
            : base( filter )
        {
        }
    }
}
