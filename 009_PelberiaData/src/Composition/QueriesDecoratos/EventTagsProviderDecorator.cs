/*
 * Applies a shared decorator to each event tag query. Every method forwards its arguments to the
 * wrapped provider and returns the task that IDecorator.Decorate produces from that call's task.
 * The three Get overloads look up tags by string id, by sport event reference array or by numeric
 * id array. The template queries are decorated the same way.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Data.Composition.Decorators;
using Pelberia.Data.Queries;
using LanvaLix.Config;
using LanvaLix.Sport;
using LanvaLix.Tagging;

namespace Pelberia.Data.Composition.QueriesDecoratos
{
    internal class EventTagsProviderDecorator : IDataEventTagsProvider
    {
        private readonly IDataEventTagsProvider _decoratedProvider;
        private readonly IDecorator _decorator;

        public EventTagsProviderDecorator(IDataEventTagsProvider decoratedProvider, IDecorator decorator)
        {
            _decoratedProvider = decoratedProvider;
            _decorator = decorator;
        }

        public Task<EventTag?> Get(string eventTagId, CancellationToken cancellation = new())
        {
            return _decorator.Decorate(_decoratedProvider.Get(eventTagId, cancellation));
        }

        public Task<IEnumerable<EventTag>> Get(SportEventRef[] eventRefs, CancellationToken cancellation = new())
        {
            return _decorator.Decorate(_decoratedProvider.Get(eventRefs, cancellation));
        }

        /// <summary>
        /// Overload resolution picks this method for a uint array and the SportEventRef overload
        /// for a reference array; both forward the array unchanged.
        /// </summary>
        public Task<IEnumerable<EventTag>> Get(uint[] eventIids, CancellationToken cancellation = new())
        {
            return _decorator.Decorate(_decoratedProvider.Get(eventIids, cancellation));
        }

        public Task<IEnumerable<TaggingTemplateRef>> GetTeamTemplates(CancellationToken cancellation = new())
        {
            return _decorator.Decorate(_decoratedProvider.GetTeamTemplates(cancellation));
        }

        public Task<TaggingTemplate?> GetTemplate(string id, CancellationToken cancellation = new())
        {
            return _decorator.Decorate(_decoratedProvider.GetTemplate(id, cancellation));
        }
    }
}
