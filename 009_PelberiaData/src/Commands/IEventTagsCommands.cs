/*
 * Declares write operations on event tags and tagging templates. Tags can be added or removed
 * singly or in batches, or cleared for a set of sport events with an optional tag list. Templates
 * can be created, updated or removed by id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaLix.Config;
using LanvaLix.Sport;
using LanvaLix.Tagging;

namespace Pelberia.Data.Commands;

public interface IEventTagsCommands
{
    Task Add(EventTag tag);

    Task Add(IEnumerable<EventTag> tags);

    Task Remove(EventTag tag);

    Task Remove(IEnumerable<EventTag> tags);

    Task Clear(IEnumerable<SportEventRef> eventIds, IEnumerable<EventTag> tags = null);

    Task CreateTemplate(TaggingTemplate template);

    Task UpdateTemplate(TaggingTemplate template);

    Task RemoveTemplate(string templateId);
}
