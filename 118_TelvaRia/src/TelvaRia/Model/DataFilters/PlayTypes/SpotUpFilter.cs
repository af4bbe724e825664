/*
 * A play-type filter keyed "PlayTypeSpotUpFilter"; it inherits its behaviour from
 * PlayTypeFilterBase and sets only its display name.
 */
using TelvaRia.Model.Utils;
using TelvaRia.Model.DataFilters.Players;
using TelvaRia.Model.Games;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.PlayTypes
{
    [DataFilterKey( "PlayTypeSpotUpFilter" )]
    public class SpotUpFilter
        : PlayTypeFilterBase<SpotUpFilter>
    {
        public override string Name => "Spot-up Overall";
    }
}
