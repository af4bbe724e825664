/*
 * Passes practice-session event lookups by id straight to the baseball data provider's
 * practice-session events source, with no mapping, caching or filtering.
 */
using Pelberia.Baseball.Data.Provider;

namespace Pelberia.Baseball.Data.Service
{
    internal class PelberiaPracticeSessionEventsDataService : IPracticeSessionEventsDataService
    {
        private readonly IBaseballDataProvider _dataProvider;

        public PelberiaPracticeSessionEventsDataService(IBaseballDataProvider dataProvider)
        {
            _dataProvider = dataProvider ?? throw new ArgumentNullException(nameof(dataProvider));
        }

        public Task<IEnumerable<LanvaLix.Baseball.Practice.PracticeEventEntity>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
        {
            // The provider's task is returned as is, so its entities and any exception reach the
            // caller unchanged.
            return _dataProvider.PracticeSessionEvents.GetById(ids, cancellation);
        }
    }
}
