/*
 * Publishes whether an external refresh token exists for the authentication client id, as an
 * observable that starts at Unknown. A check is triggered by a persisted token, by a 30-second
 * timer, or by the service becoming reachable, and a permission change triggers one directly. No
 * status is published until StartPeriodicCheck sets the enabling flag. Checks that return null,
 * because they are disabled or threw, are dropped, so the last published status stays.
 */
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.Web;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Bralavan;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Services.Interfaces;
using System.Reactive;
using System.Reactive.Concurrency;
using ReactiveUI;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Pelberia.Editor.Services.Security
{
	public class ExternalRefreshTokenCheckerService : ServiceBase, IExternalRefreshTokenCheckerService
	{
		private readonly IScopeAccessProvider _scopeAccessProvider;
		/// <summary>
		/// A BehaviorSubject hands each new subscriber the latest status, or Unknown before any
		/// check has finished.
		/// </summary>
		private readonly BehaviorSubject<ExternalTokenStatusEnum> _externalTokenStatusSubject;
		private readonly IDataAggregator _dataAggregator;
		private readonly IBralavanAuthentication _bralavanAuthentication;

		public IObservable<ExternalTokenStatusEnum> ExternalTokenStatus => _externalTokenStatusSubject;

		/// <summary>
		/// Set only by StartPeriodicCheck and never cleared here. It gates both the timer ticks and
		/// CheckHasExternalToken.
		/// </summary>
		private bool _enablePeriodicUpdate;

		private double IntervalSeconds => 30;

		public ExternalRefreshTokenCheckerService(IEventManager eventManager, IScopeAccessProvider scopeAccessProvider, IBralavanAuthentication bralavanAuthentication, IDataAggregator dataAggregator, IOnline online)
		{
			_scopeAccessProvider = scopeAccessProvider ?? throw new ArgumentNullException(nameof(scopeAccessProvider));
			_bralavanAuthentication = bralavanAuthentication ?? throw new ArgumentNullException(nameof(bralavanAuthentication));
			_dataAggregator = dataAggregator ?? throw new ArgumentNullException(nameof(dataAggregator));
			_externalTokenStatusSubject = new BehaviorSubject<ExternalTokenStatusEnum>(ExternalTokenStatusEnum.Unknown).DisposeWith(Disposables);
			eventManager.GetEvent<ApplicationPermissionsChangedEvent>().SubscribeAsync(_ => CheckHasAccess()).DisposeWith(Disposables);

			// The timer fires at once and then every 30 seconds on the task pool; ticks before
			// StartPeriodicCheck are filtered out.
			var timer = Observable.Timer(TimeSpan.Zero, TimeSpan.FromSeconds(IntervalSeconds), TaskPoolScheduler.Default).Where(_ => _enablePeriodicUpdate)
				.Select(_ => Unit.Default);

			var periodicChange = timer;

			var tokenSavedChanged = eventManager.GetEvent<TokenPersistedEvent>().AsObservable().Select(_ => Unit.Default);

			var onlineChange = online.WhenServiceBecomesAvailable.Select(_ => Unit.Default);

			// Merge runs the checks concurrently without cancelling earlier ones, so overlapping
			// checks publish in the order they complete.
			Observable
				.Merge(tokenSavedChanged, periodicChange, onlineChange)
				.Select(_ => Observable.FromAsync(async _ => await CheckHasExternalToken()))
				.Merge()
				.Where(hasAccess => hasAccess.HasValue)
				.Select(hasAccess => hasAccess!.Value ? ExternalTokenStatusEnum.Exists : ExternalTokenStatusEnum.Empty)
				.SubscribeSafe(hasAccess => _externalTokenStatusSubject.OnNext(hasAccess))
				.DisposeWith(Disposables);
		}

		private async Task CheckHasAccess()
		{
			var hasAccess = await CheckHasExternalToken();

			if (!hasAccess.HasValue)
			{
				return;
			}

			_externalTokenStatusSubject.OnNext(hasAccess.Value ? ExternalTokenStatusEnum.Exists : ExternalTokenStatusEnum.Empty);
		}

		/// <summary>
		/// Returns the first check, so the caller can await an initial status right after enabling.
		/// </summary>
		public Task StartPeriodicCheck()
		{
			_enablePeriodicUpdate = true;
			return CheckHasAccess();
		}

		/// <summary>
		/// Returns null while disabled or on error. It returns false without a server call when the
		/// user is not authorized, and otherwise returns the server's answer.
		/// </summary>
		private async Task<bool?> CheckHasExternalToken()
		{
			if (!_enablePeriodicUpdate)
			{
				return null;
			}

			try
			{
				if (!_scopeAccessProvider.IsAuthorized)
				{
					return false;
				}

				return await _dataAggregator.Security.ExternalRefreshTokenExists(_bralavanAuthentication.ClientId);
			}
			catch (Exception e)
			{
				Serilog.Log.Error(e, $"Cannot execute {nameof(CheckHasExternalToken)}");
			}

			return null;
		}
	}
}
