/*
 * Carries a composite filter together with a tag filter state, both set once in the constructor
 * and read-only afterward.
 */
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Core.ViewModels.Tags;

public class TagContextPayload
{
	public TagContextPayload(ICompositeFilter filter, ITagFilterState tagState)
	{
		TagState = tagState;
		Filter = filter;
	}

	public ITagFilterState TagState { get; }
	public ICompositeFilter Filter { get; }
}
