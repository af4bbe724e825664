/*
 * Routes event tag and tagging template changes through a shared flow, pairing each operation with
 * change registration, auditing and a web and a local command delegate. Tags and templates each
 * have their own changes store and audit store, created once in the constructor. Sport event tags
 * are filtered out when adding, so those adds are never registered, audited or sent to either
 * command set. Methods return the flow's task directly instead of awaiting it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Pelberia.Data.OfflineSupport;
using Pelberia.Data.OfflineSupport.Audit;
using LanvaLix.Config;
using LanvaLix.Sport;
using LanvaLix.Tagging;

namespace Pelberia.Data.Composition.OfflineSupport;

using Commands;
using DynamicData.Kernel;

/// <summary>
/// Commands store specialization handling event tagging relevant changes.
/// Used to provide offline support
/// </summary>
/// <remarks>
/// See: <see cref="Command"/> for details
/// </remarks>
internal class EventTagsCommands :
    IEventTagsCommands
{
    /// <summary>
    /// Only flow is null-checked; the factories are used immediately and are not kept.
    /// </summary>
    public EventTagsCommands(
        IEventTagsCommands localCommands,
        IEventTagsCommands webCommands,
        IChangesStoreFactory changesStoreFactory,
        IAuditStoreFactory auditStoreFactory,
        IFlow flow)
    {
        _localCommands = localCommands;
        _webCommands = webCommands;

        _flow = flow ?? throw new ArgumentNullException(nameof(flow));

        _templateChanges = changesStoreFactory.CreateTaggingTemplateChangesStore();

        _eventTagChanges = changesStoreFactory.CreateEventTagChangesStore();
        _auditStore = auditStoreFactory.CreateEventTagAuditStore();

        _templateAudit = auditStoreFactory.CreateTaggingTemplateAuditStore();
    }

    /// <summary>
    /// A single sport tag returns a completed task without reaching the flow, so no change, audit
    /// or command runs for it.
    /// </summary>
    public Task Add(EventTag tag)
    {
        if (tag is SportEventTag)
            // We don't store Sport tags
            return Task.CompletedTask;

        var auditContext = new AuditContext<EventTag>(
            OperationMode.OnDemand,
            OperationType.Add,
            _auditStore,
            tag);

        return _flow.ProcessCommand<EventTag>(_eventTagChanges,
            () => _eventTagChanges.RegisterAdd(tag),
            () => _webCommands.Add(tag),
            () => _localCommands.Add(tag),
            auditContext);
    }

    /// <summary>
    /// Filtering comes first, so a batch made only of sport tags becomes an empty array that still
    /// goes through the flow.
    /// </summary>
    public Task Add(IEnumerable<EventTag> tags)
    {
        tags = tags
            .Where(t => !(t is SportEventTag))
                .ToArray();

        var auditContext = new AuditContext<EventTag>(
            OperationMode.OnDemand,
            OperationType.Add,
            _auditStore,
            tags.AsArray());

        return _flow.ProcessCommand<EventTag>(_eventTagChanges,
            () => _eventTagChanges.RegisterAdd(tags),
            () => _webCommands.Add(tags),
            () => _localCommands.Add(tags),
            auditContext);
    }

    /// <summary>
    /// A null tags argument becomes an empty sequence, so tagIds is empty and no deletions are
    /// registered or audited, while the web and local commands still clear by events. When two tags
    /// are passed, both ids are registered for deletion whatever the events list holds.
    /// </summary>
    public Task Clear(IEnumerable<SportEventRef> events, IEnumerable<EventTag> tags = null)
    {
        tags = (tags != null ? (tags.AsArray()) : (null))
            ?? Enumerable.Empty<EventTag>();

        // We take tags as it contains full clip info
        string[] tagIds = tags
            .Select(tag => tag.Id)
                .ToArray();

        var auditContext = new AuditContext<EventTag>(
            OperationMode.OnDemand,
            OperationType.Delete,
            _auditStore,
            tagIds);

        return _flow.ProcessCommand<EventTag>(_eventTagChanges,
            () => _eventTagChanges.RegisterDelete(tagIds),
            () => _webCommands.Clear(events),
            () => _localCommands.Clear(events),
            auditContext);
    }

    /// <summary>
    /// Templates use the template changes and audit stores, kept apart from the tag stores.
    /// </summary>
    public Task CreateTemplate(TaggingTemplate template)
    {
        var auditContext = new AuditContext<TaggingTemplate>(
            OperationMode.OnDemand,
            OperationType.Add,
            _templateAudit,
            template);

        return _flow.ProcessCommand<TaggingTemplate>(_templateChanges,
            () => _templateChanges.RegisterAdd(template),
            () => _webCommands.CreateTemplate(template),
            () => _localCommands.CreateTemplate(template),
            auditContext);
    }

    /// <summary>
    /// Unlike Add, removal has no sport tag check; the tag is registered and audited by id while
    /// both command sets receive the full tag.
    /// </summary>
    public Task Remove(EventTag tag)
    {
        var auditContext = new AuditContext<EventTag>(
            OperationMode.OnDemand,
            OperationType.Delete,
            _auditStore,
            tag.Id);

        return _flow.ProcessCommand<EventTag>(_eventTagChanges,
            () => _eventTagChanges.RegisterDelete(tag.Id),
            () => _webCommands.Remove(tag),
            () => _localCommands.Remove(tag),
            auditContext);
    }

    /// <summary>
    /// Materializing tags lets the same items feed the id list and both command delegates.
    /// </summary>
    public Task Remove(IEnumerable<EventTag> tags)
    {
        tags = tags.AsArray();

        // We take tags as it contains full clip info
        string[] tagIds = tags
            .Select(t => t.Id)
                .ToArray();

        var auditContext = new AuditContext<EventTag>(
            OperationMode.OnDemand,
            OperationType.Delete,
            _auditStore,
            tagIds);

        return _flow.ProcessCommand<EventTag>(_eventTagChanges,
            () => _eventTagChanges.RegisterDelete(tagIds),
            () => _webCommands.Remove(tags),
            () => _localCommands.Remove(tags),
            auditContext);
    }

    public Task UpdateTemplate(TaggingTemplate template)
    {
        var auditContext = new AuditContext<TaggingTemplate>(
            OperationMode.OnDemand,
            OperationType.Update,
            _templateAudit,
            template);

        return _flow.ProcessCommand<TaggingTemplate>(_templateChanges,
            () => _templateChanges.RegisterUpdate(template),
            () => _webCommands.UpdateTemplate(template),
            () => _localCommands.UpdateTemplate(template),
            auditContext);
    }

    /// <summary>
    /// Template removal needs only the id, which is used for registration, the audit and both
    /// commands.
    /// </summary>
    public Task RemoveTemplate(string templateId)
    {
        var auditContext = new AuditContext<TaggingTemplate>(
            OperationMode.OnDemand,
            OperationType.Delete,
            _templateAudit,
            templateId);

        return _flow.ProcessCommand<TaggingTemplate>(_templateChanges,
            () => _templateChanges.RegisterDelete(templateId),
            () => _webCommands.RemoveTemplate(templateId),
            () => _localCommands.RemoveTemplate(templateId),
            auditContext);
    }

    private readonly IEventTagsCommands _webCommands;
    private readonly IEventTagsCommands _localCommands;

    private readonly IChangesStore<EventTag> _eventTagChanges;
    private readonly IAuditStore<EventTag> _auditStore;

    private readonly IChangesStore<TaggingTemplate> _templateChanges;
    private readonly IAuditStore<TaggingTemplate> _templateAudit;

    private readonly IFlow _flow;
}
