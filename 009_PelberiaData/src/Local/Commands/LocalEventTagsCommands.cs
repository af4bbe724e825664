/*
 * Applies event tag and tagging template commands to two local permanent stores. Tags and
 * templates are written with Refresh and removed by id. Single-tag Remove wraps the id in a
 * one-element collection, while the batch form projects the tags to their ids.
 */
using Pelberia.Client.Data.Comparers;
using Pelberia.Data.Commands;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Config;
using LanvaLix.Sport;
using LanvaLix.Tagging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Pelberia.Data.Local.Commands;

public class LocalEventTagsCommands : IEventTagsCommands
{
    private readonly IPermanentStore<TaggingTemplate> _templatesStore;
    private readonly IPermanentStore<EventTag> _tagsStore;

    public LocalEventTagsCommands(IPermanentStoreFactory permanentStoreFactory)
    {
        _templatesStore = permanentStoreFactory.CreateTaggingTemplateStore();
        _tagsStore = permanentStoreFactory.CreateEventTagStore();
    }

    public Task Add(EventTag tag)
    {
        return _tagsStore.Refresh(tag);
    }

    public Task Add(IEnumerable<EventTag> tags)
    {
        return _tagsStore.Refresh(tags);
    }

    /// <summary>
    /// Clear removes every stored tag whose event appears in events, compared with
    /// SportEventRefEqualityComparer, and also the ids of tags when tags is given. Example: stored
    /// tags A and B on event E1, with events = [E1] and tags = [C], gives the ids A, B and C for
    /// Remove.
    /// </summary>
    public async Task Clear(IEnumerable<SportEventRef> events, IEnumerable<EventTag> tags = null)
    {
        // The whole tag store is queried and then filtered in memory. The Where and Select are
        // deferred, so they run when Remove enumerates the ids.
        var tagsToClear = (await _tagsStore.QueryAsync()).Where(t => events.Contains(t.Event, new SportEventRefEqualityComparer()))
            .Select(t => t.Id);

        if (tags is not null)
        {
            tagsToClear = tagsToClear.Union(tags.Select(t => t.Id));
        }

        // Distinct keeps any id from being passed to Remove more than once.
        await _tagsStore.Remove(tagsToClear.Distinct());
    }

    public Task Remove(EventTag tag)
    {
        return _tagsStore.Remove([tag.Id]);
    }

    public Task Remove(IEnumerable<EventTag> tags)
    {
        return _tagsStore.Remove(tags.Select(t => t.Id));
    }

    public Task CreateTemplate(TaggingTemplate template)
    {
        return _templatesStore.Refresh(template);
    }

    public Task UpdateTemplate(TaggingTemplate template)
    {
        return _templatesStore.Refresh(template);
    }

    public Task RemoveTemplate(string templateId)
    {
        return _templatesStore.Remove([templateId]);
    }
}
