/*
 * Wraps another event tag command set and reports each change only after the write completes. Tag
 * writes go to one visitor as EventTagOperation values, and template writes go to another as
 * TemplateOperation values. Each method awaits the inner call first, so a failing command throws
 * before any visitor runs, and visitors only see completed writes.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.Composition.Decorators;
using LanvaLix.Config;
using LanvaLix.Sport;
using LanvaLix.Tagging;

namespace Pelberia.Data.Composition.CommandsDecorators;

internal class EventTagsCommandsDecorator : IEventTagsCommands
{
	private readonly IEventTagsCommands _decoratedCommands;
	private readonly IArgumentVisitor<EventTagOperation> _eventTagVisitor;
	private readonly IArgumentVisitor<TemplateOperation> _templateVisitor;

	public EventTagsCommandsDecorator(IEventTagsCommands decoratedCommands, IArgumentVisitor<EventTagOperation> eventTagVisitor, IArgumentVisitor<TemplateOperation> templateVisitor)
	{
		_decoratedCommands = decoratedCommands;
		_eventTagVisitor = eventTagVisitor;
		_templateVisitor = templateVisitor;
	}

	public async Task Add(EventTag tag)
	{
		await _decoratedCommands.Add(tag).ConfigureAwait(false);

		// Both Add overloads resume with ConfigureAwait(false), so the visit may run on a thread
		// pool thread. The other methods resume on the captured context.
		_eventTagVisitor.Visit(EventTagOperation.Add(tag));
	}

	public async Task Add(IEnumerable<EventTag> tags)
	{
		await _decoratedCommands.Add(tags).ConfigureAwait(false);

		_eventTagVisitor.Visit(EventTagOperation.Add(tags));
	}

	public async Task Remove(EventTag tag)
	{
		await _decoratedCommands.Remove(tag);

		_eventTagVisitor.Visit(EventTagOperation.Delete(tag));
	}

	public async Task Remove(IEnumerable<EventTag> tags)
	{
		await _decoratedCommands.Remove(tags);
		_eventTagVisitor.Visit(EventTagOperation.Delete(tags));
	}

	public async Task Clear(IEnumerable<SportEventRef> events, IEnumerable<EventTag>? tags = null)
	{
		await _decoratedCommands.Clear(events, tags);

		// Clearing by events alone, with tags null or empty, sends no notification. Only an
		// explicit tag list is reported, as a Delete operation.
		if (tags is not null && tags.Any())
			_eventTagVisitor.Visit(EventTagOperation.Delete(tags));
	}

	public async Task CreateTemplate(TaggingTemplate template)
	{
		await _decoratedCommands.CreateTemplate(template);
		_templateVisitor.Visit(TemplateOperation.Add(template));
	}

	public async Task UpdateTemplate(TaggingTemplate template)
	{
		await _decoratedCommands.UpdateTemplate(template);
		_templateVisitor.Visit(TemplateOperation.Update(template));
	}

	public async Task RemoveTemplate(string templateId)
	{
		await _decoratedCommands.RemoveTemplate(templateId);
		_templateVisitor.Visit(TemplateOperation.Delete(templateId));
	}
}
