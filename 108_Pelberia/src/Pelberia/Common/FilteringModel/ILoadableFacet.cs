/*
 * Defines facets that are rebuilt from loaded items, can drop what they loaded, and carry a load
 * token plus optional typed state.
 */
using System.Collections.Generic;

namespace Pelberia.Common.FilteringModel
{
	public interface ILoadableFacet
	{
		void ClearLoadedData();
		object LoadedToken { get; set; }
    }

	public interface ILoadableFacetWithData<T, TState> : ILoadableFacet<T>, ILoadableFacet
	{
		TState LoadedData { get; set; }
    }


	public interface ILoadableFacet<T> : ILoadableFacet
	{
		void CreateFacets(IEnumerable<T> items, bool preserveSelection);
	}
}
