/*
 * Declares the play-type filter shown as "Offensive Rebound Overall", tagged with its own data
 * filter key.
 */
#region

using TelvaRia.Model.DataFilters.Persistance;

#endregion

namespace TelvaRia.Model.DataFilters.PlayTypes
{
    [DataFilterKey("PlayTypeOffensiveReboundFilter")]
    public class OffensiveReboundFilter : PlayTypeFilterBase<OffensiveReboundFilter>
    {
        public override string Name
        {
            get { return "Offensive Rebound Overall"; }
        }
    }
}
