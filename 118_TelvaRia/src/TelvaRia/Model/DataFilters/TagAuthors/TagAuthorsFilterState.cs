/*
 * Adds no data of its own; everything captured and restored comes from the base facet group state.
 */
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.TagAuthors
{
    public class TagAuthorsFilterState : FilterFacetGroupState<HeatMapShot>
    {
        public TagAuthorsFilterState(TagAuthorsFilter filter)
            : base(filter)
        {
        }
    }
}
