/*
 * A play-type filter registered under the key "PlayTypePostUpDerivedOffenseFilter"; it inherits
 * its behaviour from PlayTypeFilterBase and adds only a display name.
 */
using TelvaRia.Model.Utils;
using TelvaRia.Model.DataFilters.Players;
using TelvaRia.Model.Games;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.PlayTypes
{
    [DataFilterKey( "PlayTypePostUpDerivedOffenseFilter" )]
    public class PostUpDerivedOffenseFilter
        : PlayTypeFilterBase<PostUpDerivedOffenseFilter>
    {
        public override string Name => "Post Up Derived Offense";
    }
}
