/*
 * Wraps event tag commands so that only template updates are guarded. UpdateTemplate throws when
 * the tagging template changes store holds an Add change without a Delete for that template id.
 * Tag add, remove and clear, plus template creation and removal, pass straight through.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Config;
using LanvaLix.Sport;
using LanvaLix.Tagging;

namespace Pelberia.Client.Data.Composition.WebCommandsDecorators;

internal class EventTagsWebCommandsDecorator(
    IEventTagsCommands decoratedCommands,
    IChangesStoreFactory changesStoreFactory)
    : BaseWebCommandsDecorator, IEventTagsCommands
{
    private readonly IEventTagsCommands _decoratedCommands = decoratedCommands;
    private readonly IChangesStore<TaggingTemplate> _taggingTemplateChangesStore = changesStoreFactory.CreateTaggingTemplateChangesStore();

    public Task Add(EventTag tag) => _decoratedCommands.Add(tag);

    public Task Add(IEnumerable<EventTag> tags) => _decoratedCommands.Add(tags);

    public Task Remove(EventTag tag) => _decoratedCommands.Remove(tag);

    public Task Remove(IEnumerable<EventTag> tags) => _decoratedCommands.Remove(tags);

    /// <summary>
    /// A null tags argument is handed on as is, and its meaning is left to the wrapped Clear.
    /// </summary>
    public Task Clear(IEnumerable<SportEventRef> events, IEnumerable<EventTag> tags = null) =>
        _decoratedCommands.Clear(events, tags);

    public Task CreateTemplate(TaggingTemplate template) => _decoratedCommands.CreateTemplate(template);

    public async Task UpdateTemplate(TaggingTemplate template)
    {
        await ThrowIfHasAddChange(_taggingTemplateChangesStore, template.Id);
        await _decoratedCommands.UpdateTemplate(template);
    }

    public Task RemoveTemplate(string templateId) => _decoratedCommands.RemoveTemplate(templateId);
}
