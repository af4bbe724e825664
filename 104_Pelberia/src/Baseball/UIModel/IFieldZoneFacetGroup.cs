/*
 * Declares a group that exposes all of its field zone facets.
 */
using System.Collections.Generic;
using Pelberia.Baseball.Model;

namespace Pelberia.Baseball.UIModel {
    public interface IFieldZoneFacetGroup {
        IEnumerable<IFieldZoneFacet> AllFacets { get; }
    }
}
