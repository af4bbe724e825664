/*
 * Declares a cache of heat-map shots that signals updates through an observable. It returns either
 * every shot or the shots filtered with one filter type skipped.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.Services;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;

namespace TelvaRia.Data.Services
{
    public interface IMultigameShotsCache : ICache
    {
        IObservable<Unit> DataUpdated { get; }

        IReadOnlyCollection<HeatMapShot> GetAllShots();

        IReadOnlyCollection<HeatMapShot> GetFilteredShotsWithIgnoredFilter<TFilterToIgnore>()
            where TFilterToIgnore : IDataFilter;
    }
}
