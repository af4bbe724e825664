/*
 * Serves event tags and tagging templates by passing a local reader, a web reader and a step that
 * writes online results into a permanent store to the shared query flow for each query. The
 * constructor builds two store and change-filter pairs from the factories, one for event tags and
 * one for templates, and the query methods use them. Four of the five queries also pass a final
 * step. That step overlays pending local changes, read through the offline helper, onto the data
 * the flow returns. A failed change lookup is logged as a warning, and the data then comes back
 * without those changes.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Data.Composition.OfflineSupport.Helpers;
using Pelberia.Data.Local;
using Pelberia.Data.Local.Storage;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Queries;
using LanvaLix.Config;
using LanvaLix.Sport;
using LanvaLix.Tagging;

namespace Pelberia.Data.Composition.OfflineSupport
{
    internal class EventTagsProvider : IDataEventTagsProvider
    {
        private readonly IDataEventTagsProvider _localEventTags;
        private readonly IDataEventTagsProvider _webEventTags;

        private readonly IPermanentStore<EventTag> _eventTagsStore;
        private readonly IChangesFilter<EventTag> _changesFilter;
        private readonly IPermanentStore<TaggingTemplate> _templatesStore;
        private readonly IChangesFilter<TaggingTemplate> _templateChangesFilter;
        private readonly IOffline _offline;

        private readonly IFlow _flow;

        public EventTagsProvider(
            IDataEventTagsProvider localEventTags,
            IDataEventTagsProvider webEventTags,
            IPermanentStoreFactory permanentStoreFactory,
            IChangesStoreFactory changesStoreFactory,
            IFlow flow,
            IOffline offline)
        {
            _localEventTags = localEventTags;
            _webEventTags = webEventTags;
            // Only offline and flow are rejected when null. The two readers are stored as given,
            // and the factories are used at once below, so they must be non-null here.
            _offline = offline ?? throw new System.ArgumentNullException(nameof(offline));
            _flow = flow ?? throw new System.ArgumentNullException(nameof(flow));

            _eventTagsStore = permanentStoreFactory.CreateEventTagStore();
            var eventTagsChangesStore = changesStoreFactory.CreateEventTagChangesStore();
            // The shared factory wraps each changes store in a filter. The merge steps below query
            // that filter for pending edits.
            _changesFilter = ChangesFilterFactory.CreateEventTagChangesFilter(eventTagsChangesStore);

            _templatesStore = permanentStoreFactory.CreateTaggingTemplateStore();
            var templateChangesStore = changesStoreFactory.CreateTaggingTemplateChangesStore();
            _templateChangesFilter = ChangesFilterFactory.CreateTaggingTemplateChangesFilter(templateChangesStore);
        }

        public async System.Threading.Tasks.Task<EventTag> Get(
            string eventTagId,
            System.Threading.CancellationToken cancellation = default(System.Threading.CancellationToken))
        {
            // The refresh step writes this single online tag into the event tag store. No merge
            // step is passed for this overload.
            return await _flow.ProcessQuery(
                async cancel => { return await _localEventTags.Get(eventTagId, cancel).ConfigureAwait(false); },
                async cancel => { return await _webEventTags.Get(eventTagId, cancel).ConfigureAwait(false); },
                eventTag => _eventTagsStore.Refresh(eventTag.OnlineResult.Result, cancellation),
                cancellation, false, nameof(Get));
        }

        public async System.Threading.Tasks.Task<IEnumerable<EventTag>> Get(
            SportEventRef[] eventRefs,
            System.Threading.CancellationToken cancellation = default(System.Threading.CancellationToken))
        {
            // The last callback takes the flow's context and returns its result with pending event
            // tag changes merged in by ApplyChanges.
            return await _flow.ProcessQuery(
                async cancel => { return await _localEventTags.Get(eventRefs, cancel).ConfigureAwait(false); },
                async cancel => { return await _webEventTags.Get(eventRefs, cancel).ConfigureAwait(false); },
                eventTags => _eventTagsStore.Refresh(eventTags.OnlineResult.Result, cancellation),
                async context => { return await ApplyChanges(context.Result); },
                cancellation, false, nameof(Get));
        }

        public async System.Threading.Tasks.Task<IEnumerable<EventTag>> Get(
            uint[] eventIids,
            System.Threading.CancellationToken cancellation = default(System.Threading.CancellationToken))
        {
            // Same pipeline as the event-reference overload, only keyed by numeric event ids.
            return await _flow.ProcessQuery(
                async cancel => { return await _localEventTags.Get(eventIids, cancel).ConfigureAwait(false); },
                async cancel => { return await _webEventTags.Get(eventIids, cancel).ConfigureAwait(false); },
                eventTags => _eventTagsStore.Refresh(eventTags.OnlineResult.Result, cancellation),
                async context => { return await ApplyChanges(context.Result); },
                cancellation, false, nameof(Get));
        }

        public async System.Threading.Tasks.Task<TaggingTemplate> GetTemplate(
            string id,
            System.Threading.CancellationToken cancellation = default(System.Threading.CancellationToken))
        {
            return await _flow.ProcessQuery(
                async cancel => { return await _localEventTags.GetTemplate(id, cancel).ConfigureAwait(false); },
                async cancel => { return await _webEventTags.GetTemplate(id, cancel).ConfigureAwait(false); },
                template => _templatesStore.Refresh(template.OnlineResult.Result, cancellation),
                async context =>
                {
                    var template = context.Result;
                    // Only the change set for this one template id is fetched. TryQuery yields a
                    // result whose Success, Error and Result are checked below.
                    var changesResult = await _offline.TryQuery(async () => await _templateChangesFilter.Get(id));
                    if (!changesResult.Success)
                    {
                        Logger.Warning(changesResult.Error, $"Failed to apply Tagging Template changes for {id}");
                    }
                    // Changes are merged only when the lookup succeeded and returned at least one
                    // change. Otherwise the template from the flow is returned as it came,
                    // including after a logged failure.
                    if (changesResult.Success && changesResult.Result != null
                        && changesResult.Result.Any())
                    {
                        template = MergingStrategies.ApplyChanges(template, changesResult.Result);
                    }
                    return template;
                },
                cancellation, false, nameof(GetTemplate));
        }

        public async System.Threading.Tasks.Task<IEnumerable<TaggingTemplateRef>> GetTeamTemplates(
            System.Threading.CancellationToken cancellation = default(System.Threading.CancellationToken))
        {
            // Online template refs go to OfflineRemoveOnly, keyed by Id, rather than to Refresh as
            // the single-template query does.
            return await _flow.ProcessQuery(
                async cancel => { return await _localEventTags.GetTeamTemplates(cancel).ConfigureAwait(false); },
                async cancel => { return await _webEventTags.GetTeamTemplates(cancel).ConfigureAwait(false); },
                templates => _templatesStore.OfflineRemoveOnly(templates, x => x.Id, cancellation),
                async context =>
                {
                    // ApplyChanges returns a dictionary keyed by template id, so only its values
                    // are handed back.
                    return (await ApplyChanges(context.Result)).Select(t => t.Value);
                },
                cancellation, false, nameof(GetTeamTemplates));
        }

        private async System.Threading.Tasks.Task<IEnumerable<EventTag>> ApplyChanges(IEnumerable<EventTag> eventTags)
        {
            // ToDictionary throws if two tags share an Id or an Id is null. The incoming tags must
            // therefore have unique, non-null ids.
            IDictionary<string, EventTag> eventTagsDictionary = eventTags.ToDictionary(e => e.Id, e => e);
            // Every event tag change set that reports HasChanges is fetched, not only the ones
            // matching the tags in hand. MergingStrategies decides how they combine with the
            // dictionary.
            var attempt = await _offline.TryQuery(async () => await _changesFilter.GetAll(g => g.HasChanges));
            if (!attempt.Success)
            {
                Logger.Warning(attempt.Error, "Failed to apply Event Tags changes");
            }
            if (attempt.Success && attempt.Result != null && attempt.Result.Any())
            {
                // With changes, the merged dictionary's values are returned, and their order
                // follows the dictionary. With no changes, or a failed lookup, the original
                // sequence is returned unchanged.
                return MergingStrategies.ApplyChanges(eventTagsDictionary, attempt.Result).Values;
            }

            return eventTags;
        }

        private async System.Threading.Tasks.Task<IDictionary<string, TaggingTemplateRef>> ApplyChanges(IEnumerable<TaggingTemplateRef> templates)
        {
            // Duplicate or null template ids make ToDictionary throw. The merge on the next lines
            // runs even when the change map is empty.
            IDictionary<string, TaggingTemplateRef> templatesDictionary = templates.ToDictionary(e => e.Id, e => e);
            var changes = await GetTemplateChanges(templatesDictionary.Keys);
            templatesDictionary = MergingStrategies.ApplyChanges(templatesDictionary, changes);
            return templatesDictionary;
        }

        /// <summary>
        /// Builds a map from template id to a change set converted to the ref type. It draws on
        /// every template change set that reports HasChanges, and returns an empty map on failure
        /// or when there are no changes.
        /// </summary>
        private async System.Threading.Tasks.Task<IDictionary<string, ChangeSet<TaggingTemplateRef>>> GetTemplateChanges(IEnumerable<string> templateIds)
        {
            var result = new Dictionary<string, ChangeSet<TaggingTemplateRef>>();
            var attempt = await _offline.TryQuery(async () => await _templateChangesFilter.GetAll(g => g.HasChanges)).ConfigureAwait(false);
            if (!attempt.Success)
            {
                Logger.Warning(attempt.Error, $"Failed to apply Tagging Template changes");
            }

            if (attempt.Success && attempt.Result != null && attempt.Result.Any())
            {
                foreach (var change in attempt.Result)
                {
                    // Indexer assignment keeps the last set if a key repeats, where Add would
                    // throw.
                    result[change.Key] = Convert(change.Value);
                }
            }

            return result;
        }

        /// <summary>
        /// Each change keeps its entity id, journal id and type. A non-null entity is reduced to a
        /// ref with Id, Created, Title, Updated and Owner (taken from UserOwner), and a null entity
        /// stays null.
        /// </summary>
        private ChangeSet<TaggingTemplateRef> Convert(ChangeSet<TaggingTemplate> set)
        {
            return new ChangeSet<TaggingTemplateRef>(
                set.ChangedEntityId,
                set.Select(c => new Change<TaggingTemplateRef>
                {
                    ChangedEntityId = c.ChangedEntityId,
                    JournalId = c.JournalId,
                    Type = c.Type,
                    Entity = c.Entity == null
                         ? null
                        : new TaggingTemplateRef
                        {
                            Id = c.Entity.Id,
                            Created = c.Entity.Created,
                            Owner = c.Entity.UserOwner,
                            Title = c.Entity.Title,
                            Updated = c.Entity.Updated,
                        },
                })
            );
        }
    }
}
