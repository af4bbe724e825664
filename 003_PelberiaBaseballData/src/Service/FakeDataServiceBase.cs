/*
 * Base for fake data services: each instance creates its own fake offline service, and logger
 * ticket requests wait for the configured delay, which starts at zero, then return an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Baseball.Data.Mapper;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Data.Service
{
    public abstract class FakeDataServiceBase
    {
        protected Pelberia.Baseball.Data.Mapper.DataMapper DataMapper = DataMapper.Instance;

        protected System.TimeSpan Delay { get; set; } = System.TimeSpan.FromSeconds(0);

        public ILoggerDataService Logger { get; }
        public IOfflineDataService Offline { get; }

        public FakeDataServiceBase()
        {
            Offline = new FakeOfflineDataService();
        }

        public async Task<IEnumerable<Ticket>> GetLoggerTickets(string gameId, CancellationToken cancellationToken = default)
        {
            System.CommonContract.RequiresArgumentNotNull(gameId, nameof(gameId));

            // A cancelled token ends this wait with an exception instead of the empty result.
            await Task.Delay(Delay, cancellationToken);

            return Enumerable.Empty<Ticket>();
        }
    }
}
