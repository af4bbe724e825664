/*
 * Hands game-event lookups by id straight to the data provider's GameEvents source.
 */
using Pelberia.Baseball.Data.Provider;
using LanvaLix.Baseball.Consolidated;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Data.Service {
    internal class PelberiaEventsDataService : IEventsDataService {
        private readonly IBaseballDataProvider _dataProvider;

        /// <summary>
        /// Fails at construction with ArgumentNullException when the provider is null, instead of
        /// failing on the first lookup.
        /// </summary>
        public PelberiaEventsDataService(IBaseballDataProvider dataProvider) => _dataProvider = dataProvider ?? throw new ArgumentNullException(nameof(dataProvider));

        public Task<IEnumerable<BaseballEventEntity>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default) => _dataProvider.GameEvents.GetById(ids, cancellation);
    }
}
