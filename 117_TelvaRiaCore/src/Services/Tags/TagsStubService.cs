/*
 * Sends a single hard-coded "Dunk" tag placeholder to the tags state provider. Its expression is a
 * constant wrapping a shot-type filter that has one facet, for the Dunk shot type, marked
 * selected.
 */
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.ShotTypes;

namespace TelvaRia.Core.Services.Tags;

public class TagsStubService : ITagsStubService
{
    private readonly ITagsStateProvider _tagsStateProvider;
    
    public TagsStubService(ITagsStateProvider tagsStateProvider)
    {
        _tagsStateProvider = tagsStateProvider;
    }

    public void AddTags()
    {
        var shotTypesFilter = new ShotTypesFilter();
        shotTypesFilter.CreateFacets(new[]
        {
            new EnumEntity<FiltrationShotType>(FiltrationShotType.Dunk)
        }, false);
        // Index 0 relies on CreateFacets having produced a facet from the single Dunk entity
        // passed above.
        shotTypesFilter.AllFacets[0].IsSelected = true;
        
        var dunkPlaceholder = new TagPlaceholder
        {
            Name = "Dunk",
            ReportExpression = new ConstantExpression(shotTypesFilter),
        };
        
        _tagsStateProvider.AddTag.Send(dunkPlaceholder);
    }
}
