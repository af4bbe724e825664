/*
 * Combines the derived-offense and single-covered post-up filters into one group filter. The
 * derived-offense filter is passed first, so it is the sub-filter selected at construction.
 */
using ReactiveUI;
using TelvaRia.Model.DataFilters.Players;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.PlayTypes
{
    [DataFilterKey( "PlayTypePostUpGroupFilter" )]
    public class PostUpGroupFilter
        : PlayTypeWithSubGroupsFilter<PostUpGroupFilter>
    {
        public PostUpGroupFilter()
            : base( new PostUpDerivedOffenseFilter(), new PostUpSingleCoveredFilter() )
        {
        }

        public override string Name => "Post Up Overall";
    }
}
