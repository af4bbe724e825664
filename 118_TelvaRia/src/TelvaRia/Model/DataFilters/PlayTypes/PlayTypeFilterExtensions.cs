/*
 * Works out which play types a facet-based play-type filter selects. The facet groups form levels:
 * the filter's overall play type is the only parent of the first level, and the types of each
 * level's selected facets become the parents of the next. A selected facet yields its play type
 * unless a selected facet in the next level refines that same type, so only the deepest selections
 * along each branch are returned. The recursion is flattened into a loop that carries the current
 * parents from level to level.
 */
using Pelberia;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelvaRia.Model.DataFilters.PlayTypes
{
    public static class PlayTypeFilterExtensions
    {
        /// <summary>
        /// Walks the groups in order; the result holds the most specific selected play types.
        /// Example: X in group 0 is selected and gives X_O under the overall type O, and Y in group
        /// 1 is selected with X_O as a parent; X is skipped, so the result is only Y's type. With Y
        /// unselected, the result is X_O.
        /// </summary>
        public static IReadOnlyCollection<FiltrationPlayType> GetSelectedPlayTypes( IPlayTypeFilter filter )
        {
            var result = new List<FiltrationPlayType>();

            // The first level is resolved against the overall play type alone.
            var parentPlayTypes = new List<FiltrationPlayType> { filter.OverallPlayType };
            for ( var i = 0; i < filter.FacetsGroups.Count; i++ )
            {
                var group = filter.FacetsGroups.ElementAt( i );
                var newParentPlayTypes = new List<FiltrationPlayType>();
                var selected = group.Where( f => f.IsSelected );
                foreach (var playTypeFacet in selected)
                {
                    var selectedPlayTypes = GetSelectedPlayTypesForSingleFacet( playTypeFacet, filter, parentPlayTypes,
                                                                                newParentPlayTypes, i );
                    if ( Helpers.Any( selectedPlayTypes ) )
                    {
                        result.AddRange( selectedPlayTypes );
                    }
                }

                // Only the types of this level's selected facets reach the next level; if nothing
                // here is selected, the parents are empty and deeper selections add nothing.
                parentPlayTypes = newParentPlayTypes;
            }

            return result;

        }

        /// <summary>
        /// Returns what one selected facet contributes and, as a side effect, appends its play
        /// types to newParentPlayTypes for the next level. Before the last level, a type is added
        /// only when no selected child refines it; on the last level, every type the facet has for
        /// a current parent is added. The two branches never both add to the result, so nothing is
        /// added twice.
        /// </summary>
        private static IReadOnlyCollection<FiltrationPlayType> GetSelectedPlayTypesForSingleFacet( PlayTypeFilterFacet playTypeFacet,
            IPlayTypeFilter filter, IReadOnlyCollection<FiltrationPlayType> parentPlayTypes,
            IList<FiltrationPlayType> newParentPlayTypes, int index )
        {
            var result = new List<FiltrationPlayType>();

            var childrenIndex = index + 1;
            if ( childrenIndex < filter.FacetsGroups.Count )
            {
                foreach ( var parentPlayType in parentPlayTypes )
                {
                    // A selected child facet in the next group that has this facet's type as a
                    // parent takes over, so this type is left out.
                    if ( HasSelectedChildren( parentPlayType, playTypeFacet.Model, filter.FacetsGroups.ElementAt( childrenIndex ) ) )
                    {
                        continue;
                    }

                    if ( playTypeFacet.Model.ContainsParent( parentPlayType ) )
                    {
                        var filtrationPlayType = playTypeFacet.Model.GetPlayType( parentPlayType );
                        result.Add( filtrationPlayType );
                    }
                }
            }
            // This runs on every level, even when a type was skipped above, so refined types can
            // still act as parents.
            foreach ( var parentPlayType in parentPlayTypes.Where( parentPlayType => playTypeFacet.Model.ContainsParent( parentPlayType ) ) )
            {
                var filtrationPlayType = playTypeFacet.Model.GetPlayType( parentPlayType );
                newParentPlayTypes.Add( filtrationPlayType );
                if ( index == filter.FacetsGroups.Count - 1 )
                {
                    result.Add( filtrationPlayType );
                }
            }

            return result;
        }

        /// <summary>
        /// False when the next group has no selected facet or the current facet has no type under
        /// this parent; otherwise true when any selected child lists that type as a parent.
        /// </summary>
        private static bool HasSelectedChildren( FiltrationPlayType parentPlay, DisplayFiltrationPlayType current,
            IReadOnlyCollection<PlayTypeFilterFacet> children )
        {
            var selectedChildren =
                children.Where( f => f.IsSelected );
            if ( !Helpers.Any( selectedChildren ) || !current.ContainsParent( parentPlay ) )
            {
                return false;
            }

            var selectedPlayType = current.GetPlayType( parentPlay );
            return selectedChildren.Any( childPlayType => childPlayType.Model.ContainsParent( selectedPlayType ) );
        }
    }
}
