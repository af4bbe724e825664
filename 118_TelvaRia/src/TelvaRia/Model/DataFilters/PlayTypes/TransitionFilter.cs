/*
 * A play-type filter keyed "PlayTypeTransitionFilter"; it inherits its behaviour from
 * PlayTypeFilterBase and sets only its display name.
 */
using TelvaRia.Model.Utils;
using TelvaRia.Model.DataFilters.Players;
using TelvaRia.Model.Games;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.PlayTypes
{
    [DataFilterKey( "PlayTypeTransitionFilter" )]
    public class TransitionFilter
        : PlayTypeFilterBase<TransitionFilter>
    {
        public override string Name => "Transition Overall";
    }
}
