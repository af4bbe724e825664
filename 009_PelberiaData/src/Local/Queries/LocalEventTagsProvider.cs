/*
 * Reads tagging templates and event tags for offline use from three local permanent stores: full
 * templates, reduced template projections and event tags. Event tags are fetched by key, or by
 * matching their event's Id or Iid against the given values. Team templates are listed from the
 * projection store and mapped to TaggingTemplateRef.
 */
using Pelberia.Data.Local.Projections;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Queries;
using LanvaLix.Config;
using LanvaLix.Sport;
using LanvaLix.Tagging;

namespace Pelberia.Data.Local.Queries;

public class LocalEventTagsProvider: IDataEventTagsProvider
{
    private readonly IPermanentStore<TaggingTemplate> _templatesStore;
    private readonly IPermanentStore<TaggingTemplateProjection> _templatesSimpleStore;
    private readonly IPermanentStore<EventTag> _eventTagsStore;
 
        public LocalEventTagsProvider(IPermanentStoreFactory permanentStoreFactory)
    {
        _templatesStore = permanentStoreFactory.CreateTaggingTemplateStore();
        _templatesSimpleStore = permanentStoreFactory.CreateTaggingTemplateSimpleStore();
        _eventTagsStore = permanentStoreFactory.CreateEventTagStore();
    }

    public async Task<EventTag> Get(string eventTagId, CancellationToken cancellation = default)
    {
        var eventTag = await _eventTagsStore.GetAsync<string>(eventTagId, cancellation).ConfigureAwait(false);
        return eventTag;
    }
    public Task<IEnumerable<EventTag>> Get(uint[] eventIids, CancellationToken cancellation = default)
    {
        // Zero Iids are dropped first, so a zero in the input never matches tags whose event Iid
        // is 0.
        eventIids = eventIids.Where(iid => iid != 0).ToArray();
        return _eventTagsStore.QueryAsync(tag => eventIids.Contains(tag.Event.Iid), cancellation);
    }

    public Task<IEnumerable<EventTag>> Get(SportEventRef[] eventRefs, CancellationToken cancellation = default)
    {
        var eventIds = eventRefs.Select(eventRef => eventRef.Id).Where(id => id != null).ToArray();
        // Example: refs {Id "a", Iid 0} and {Id null, Iid 7} give ids ["a"] and iids [7]; a tag
        // matches if either list holds its event's value.
        var eventIids = eventRefs.Select(eventRef => eventRef.Iid).Where(iid => iid != 0).ToArray();

        return _eventTagsStore.QueryAsync(tag => (eventIds.Contains(tag.Event.Id)) || (eventIids.Contains(tag.Event.Iid)), cancellation);
    }

    public async Task<TaggingTemplate> GetTemplate(string id, CancellationToken cancellation = default)
    {
        var taggingTemplate = await _templatesStore.GetAsync<string>(id, cancellation).ConfigureAwait(false);
        return taggingTemplate;
    }

    public async Task<IEnumerable<TaggingTemplateRef>> GetTeamTemplates(CancellationToken cancellation = default)
    {
        var taggingTemplates = await _templatesSimpleStore.QueryAsync(predicate: null, cancellation);
        // Team from the projection is not copied into the ref. The Select is lazy, so a new ref is
        // built on each enumeration.
        return taggingTemplates.Select(tt => new TaggingTemplateRef()
        {
            Id = tt.Id,
            Iid = tt.Iid,
            Owner = tt.UserOwner,
            Title = tt.Title,
            Updated = tt.Updated,
            Created = tt.Created,
            IsSystem = tt.IsSystem
        });
    }
}
