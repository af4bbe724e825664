/*
 * Games data provider that adds Unit streams for when the default stats and the shot type stats
 * are loaded. Its GetMissingStats is cancellable, and the token defaults to
 * CancellationToken.None.
 */
using System;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;

namespace TelvaRia.Core.ViewModels.ReportGrid;

public interface IReportSetGamesDataProvider : IReportSetDataProvider
{
    IObservable<Unit> DefaultStatsLoaded { get; }
    IObservable<Unit> ShotTypeStatsLoaded { get; }

    Task GetMissingStats(CancellationToken cancellationToken = default);
}
