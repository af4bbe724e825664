/*
 * Runs an argument visitor over event tags returned by a wrapped provider, then returns them
 * unchanged. The single-id lookup and both array lookups await the inner call and visit each tag.
 * The two template queries pass the inner task straight through, so their results are not visited.
 * Every await uses ConfigureAwait(false), so the visits may run on a thread-pool thread rather
 * than in the caller's captured context.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Data.Queries;
using Pelberia.Data.Composition.Decorators;
using LanvaLix.Config;
using LanvaLix.Sport;
using LanvaLix.Tagging;

namespace Pelberia.Data.Composition.QueriesDecoratos
{
    internal class EventTagsProviderVisitor : IDataEventTagsProvider
    {
        private readonly IDataEventTagsProvider _eventTagsProvider;
        private readonly IArgumentVisitor<EventTag> _eventTagsVisitor;

        public EventTagsProviderVisitor(IDataEventTagsProvider userTagsProvider, IArgumentVisitor<EventTag> eventTagsVisitor)
        {
            _eventTagsProvider = userTagsProvider;
            _eventTagsVisitor = eventTagsVisitor;
        }

        public async Task<EventTag?> Get(string eventTagId, CancellationToken cancellation = new())
        {
            var eventTag = await _eventTagsProvider.Get(eventTagId, cancellation).ConfigureAwait(false);
            // A null result for an unknown id is still handed to the visitor before being
            // returned.
            _eventTagsVisitor.Visit(eventTag);

            return eventTag;
        }

        public async Task<IEnumerable<EventTag>> Get(SportEventRef[] eventRefs, CancellationToken cancellation = new())
        {
            var eventTags = await _eventTagsProvider.Get(eventRefs, cancellation).ConfigureAwait(false);

            // A null sequence is visited as empty but returned as null. For example, a provider
            // result of null leads to zero Visit calls and a null return value.
            foreach (var eventTag in eventTags ?? Enumerable.Empty<EventTag>())
                _eventTagsVisitor.Visit(eventTag);

            return eventTags;
        }

        public async Task<IEnumerable<EventTag>> Get(uint[] eventIids, CancellationToken cancellation = new())
        {
            var eventTags = await _eventTagsProvider.Get(eventIids, cancellation).ConfigureAwait(false);

            foreach (var eventTag in eventTags ?? Enumerable.Empty<EventTag>())
                _eventTagsVisitor.Visit(eventTag);

            return eventTags;
        }

        public Task<IEnumerable<TaggingTemplateRef>> GetTeamTemplates(CancellationToken cancellation = new())
        {
            return _eventTagsProvider.GetTeamTemplates(cancellation);
        }

        public Task<TaggingTemplate?> GetTemplate(string id, CancellationToken cancellation = new())
        {
            return _eventTagsProvider.GetTemplate(id, cancellation);
        }
    }
}
