/*
 * Decides a filter's IsAvailable flag from the active app component and CBox mode, reading
 * component attributes off the filter's runtime type by reflection.
 */
using System.Linq;
using TelvaRia.Model.DataFilters;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.Utilities
{
    public static class FilterFacetGroupHelper
    {
        public static void SetAvailability(this IDataFilter filter, FilterRefreshContext context)
        {
            // Both checks must pass.
            filter.IsAvailable = CheckAppComponent(filter, context) && CheckCBox(filter, context);
        }

        private static bool CheckAppComponent(IDataFilter filter, FilterRefreshContext context)
        {
            if (filter is null)
                return true;

            // Mgsc wins when both flags are set; with neither set the filter is unavailable.
            if (context.AppComponent.HasFlag(AppComponent.Mgsc))
                return filter.IsAvailableForComponent<MGSCFilterAttribute>();

            if (context.AppComponent.HasFlag(AppComponent.Pcla))
                return filter.IsAvailableForComponent<PCLAFilterAttribute>();

            return false;
        }

        private static bool CheckCBox(IDataFilter filter, FilterRefreshContext context)
        {
            if (!context.IsCboxOn)
                return true;

            // With CBox on, only ICBoxFilter implementers pass.
            return filter is ICBoxFilter;
        }

        public static bool IsAvailableForComponent<T>(this IFilterFacetGroup<HeatMapShot> group)
            where T : ComponentAttribute
        {
            // Untagged groups pass everywhere; a group tagged only PCLA fails under Mgsc, since
            // HasAttribute is false and HasAnyComponentAttribute true.
            return group.HasAttribute<T>() || !group.HasAnyComponentAttribute();
        }

        public static bool HasAttribute<T>(this IFilterFacetGroup<HeatMapShot>
                group)
            where T : ComponentAttribute
        {
            // inherit: false ignores attributes on base classes; subclasses of T still match.
            var attributes = group.GetType().GetCustomAttributes(typeof(T), inherit: false);

            return attributes.Any();
        }

        public static bool HasAnyComponentAttribute(this IFilterFacetGroup<HeatMapShot> group)
        {
            var attributes = group.GetType().GetCustomAttributes(typeof(ComponentAttribute), inherit: false);

            return attributes.Any();
        }
    }
}
