/*
 * Counterpart that runs its visitors before the inner command. Added tags are passed as an
 * EventTagOperation, and created or updated templates are passed as the raw TaggingTemplate.
 * Removals, clears and template removal pass straight through without a visit. The methods are not
 * async, so an exception from a visitor is thrown directly to the caller and the inner command is
 * never started.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.Composition.Decorators;
using LanvaLix.Config;
using LanvaLix.Sport;
using LanvaLix.Tagging;

namespace Pelberia.Data.Composition.CommandsDecorators;

internal class EventTagsPreCommandsDecorator : IEventTagsCommands
{
	private readonly IEventTagsCommands _decoratedCommands;
	private readonly IArgumentVisitor<EventTagOperation> _eventTagVisitor;
	private readonly IArgumentVisitor<TaggingTemplate> _templateVisitor;

	public EventTagsPreCommandsDecorator(IEventTagsCommands decoratedCommands, IArgumentVisitor<EventTagOperation> eventTagVisitor, IArgumentVisitor<TaggingTemplate> templateVisitor)
	{
		_decoratedCommands = decoratedCommands;
		_eventTagVisitor = eventTagVisitor;
		_templateVisitor = templateVisitor;
	}

	public Task Add(EventTag tag)
	{
		_eventTagVisitor.Visit(EventTagOperation.Add(tag));

		return _decoratedCommands.Add(tag);
	}

	public Task Add(IEnumerable<EventTag> tags)
	{
		_eventTagVisitor.Visit(EventTagOperation.Add(tags));

		return _decoratedCommands.Add(tags);
	}

	public Task Remove(EventTag tag)
	{
		return _decoratedCommands.Remove(tag);
	}

    public Task Remove(IEnumerable<EventTag> tags)
    {
        return _decoratedCommands.Remove(tags);
    }

    public Task Clear(IEnumerable<SportEventRef> events, IEnumerable<EventTag>? tags = null)
	{
		return _decoratedCommands.Clear(events, tags);
	}

	public Task CreateTemplate(TaggingTemplate template)
	{
		// Create and update share one template visitor that receives only the template, so nothing
		// in its argument says which of the two called it.
		_templateVisitor.Visit(template);

		return _decoratedCommands.CreateTemplate(template);
	}

	public Task UpdateTemplate(TaggingTemplate template)
	{
		_templateVisitor.Visit(template);

		return _decoratedCommands.UpdateTemplate(template);
	}

	public Task RemoveTemplate(string templateId)
	{
		return _decoratedCommands.RemoveTemplate(templateId);
	}
}
