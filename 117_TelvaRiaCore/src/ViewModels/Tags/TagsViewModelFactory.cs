/*
 * Hands out view models by resolving them from Splat's Locator.Current, with one method per
 * concrete type. Tag methods return ITagsViewModel<IDataFilter>, so callers see every tag through
 * one interface, while the selection and expression builder view models keep their concrete types.
 * Whether a call yields a fresh or a shared instance depends on how each type is registered.
 */
using Splat;
using TelvaRia.Core.ViewModels.Tags.BallHandlers;
using TelvaRia.Core.ViewModels.Tags.CustomerTags;
using TelvaRia.Core.ViewModels.Tags.DefenseHalfCourt;
using TelvaRia.Core.ViewModels.Tags.Games;
using TelvaRia.Core.ViewModels.Tags.Lineup;
using TelvaRia.Core.ViewModels.Tags.OutOfBounds;
using TelvaRia.Core.ViewModels.Tags.PeriodTime;
using TelvaRia.Core.ViewModels.Tags.PlayTypes;
using TelvaRia.Core.ViewModels.Tags.PrimaryDefenders;
using TelvaRia.Core.ViewModels.Tags.ShotDistances;
using TelvaRia.Core.ViewModels.Tags.ShotResults;
using TelvaRia.Core.ViewModels.Tags.ShotTypes;
using TelvaRia.Core.ViewModels.Tags.Spread;
using TelvaRia.Model.DataFilters;
using System;

namespace TelvaRia.Core.ViewModels.Tags;

public class TagsViewModelFactory
	: ITagsViewModelFactory
{
	public ICustomerTagsSelectionViewModel GetCustomerTagsSelectionViewModel(Type cacheSyncToken)
	{
		var result = GetFromContainer<CustomerTagsSelectionViewModel>();
		// The token is checked after the view model has been resolved, so a null token throws
		// ArgumentNullException only once an instance has been taken from the container.
		result.CacheSyncToken = cacheSyncToken ?? throw new ArgumentNullException(nameof(cacheSyncToken));

		return result;
	}

	public ExpressionBuilderViewModel GetExpressionBuilderViewModel()
	{
		return GetFromContainer<ExpressionBuilderViewModel>();
	}

	public PelberiaTagsSelectionViewModel GetPelberiaTagsSelectionViewModel()
	{
		return GetFromContainer<PelberiaTagsSelectionViewModel>();
	}

	/// <summary>
	/// Offensive and defensive lineups are separate registered types behind the same interface.
	/// </summary>
	public ITagsViewModel<IDataFilter> GetOffensiveLineupTagViewModel()
	{
		return GetFromContainer<OffensiveLineupTagViewModel>();
	}

	public ITagsViewModel<IDataFilter> GetDefensiveLineupTagViewModel()
	{
		return GetFromContainer<DefensiveLineupTagViewModel>();
	}

	public ITagsViewModel<IDataFilter> GetBallHandlersTagViewModel()
	{
		return GetFromContainer<BallHandlersTagViewModel>();
	}

	public ITagsViewModel<IDataFilter> GetShotResultsTagViewModel()
	{
		return GetFromContainer<ShotResultsTagViewModel>();
	}

	public ITagsViewModel<IDataFilter> GetShotDistancesTagViewModel()
	{
		return GetFromContainer<ShotDistancesTagViewModel>();
	}

	public ITagsViewModel<IDataFilter> GetShotTypesTagViewModel()
	{
		return GetFromContainer<ShotTypesTagViewModel>();
	}

	public ITagsViewModel<IDataFilter> GetGamesTagViewModel()
	{
		return GetFromContainer<GamesTagViewModel>();
	}

	public ITagsViewModel<IDataFilter> GetPrimaryDefendersTagViewModel()
	{
		return GetFromContainer<PrimaryDefendersTagViewModel>();
	}
	public ITagsViewModel<IDataFilter> GetPlayTypesSelectionTagViewModel()
	{
		return GetFromContainer<PlayTypesSelectionTagViewModel>();
	}
	public ITagsViewModel<IDataFilter> GetPeriodTimeTagViewModel()
	{
		return GetFromContainer<PeriodTimeTagViewModel>();
	}
	public ITagsViewModel<IDataFilter> GetOutOfBoundsTagViewModel()
	{
		// Resolves OutOfBoundsTypesTagViewModel; the method name leaves out Types.
		return GetFromContainer<OutOfBoundsTypesTagViewModel>();
	}

	public ITagsViewModel<IDataFilter> GetSpreadTagViewModel()
	{
		return GetFromContainer<SpreadTagViewModel>();
	}

	public ITagsViewModel<IDataFilter> GetDefenseHalfCourtSelectionTagViewModel()
	{
		return GetFromContainer<DefenseHalfCourtSelectionTagViewModel>();
	}

	/// <summary>
	/// A null key asks for the default registration, and no method here passes a key. Splat's
	/// GetService returns null when the type is not registered.
	/// </summary>
	private TViewModel GetFromContainer<TViewModel>(string key = null)
	{
		return Locator.Current.GetService<TViewModel>(key);
	}
}
