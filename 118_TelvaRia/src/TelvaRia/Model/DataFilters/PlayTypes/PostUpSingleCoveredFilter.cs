/*
 * A play-type filter registered under the key "PlayTypePostUpSingleCoveredFilter"; it inherits its
 * behaviour from PlayTypeFilterBase and only adds a display name.
 */
using System;
using TelvaRia.Model.Utils;
using TelvaRia.Model.DataFilters.Players;
using TelvaRia.Model.Games;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.PlayTypes
{
    [DataFilterKey( "PlayTypePostUpSingleCoveredFilter" )]
    public class PostUpSingleCoveredFilter
        : PlayTypeFilterBase<PostUpSingleCoveredFilter>
    {
        public override string Name => "Post Up Single Covered";
    }
}
