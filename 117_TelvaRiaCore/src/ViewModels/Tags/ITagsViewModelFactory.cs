/*
 * Creates the tag views. The expression builder and Pelberia tag selection come back as concrete
 * types, the customer tag selection through its own interface, and every other tag view as an
 * ITagsViewModel over IDataFilter.
 */
using System;
using TelvaRia.Model.DataFilters;

namespace TelvaRia.Core.ViewModels.Tags;

public interface ITagsViewModelFactory
{
    #region Public API

    ExpressionBuilderViewModel GetExpressionBuilderViewModel();

    PelberiaTagsSelectionViewModel GetPelberiaTagsSelectionViewModel();
    ITagsViewModel<IDataFilter> GetOffensiveLineupTagViewModel();
    ITagsViewModel<IDataFilter> GetDefensiveLineupTagViewModel();
    ITagsViewModel<IDataFilter> GetBallHandlersTagViewModel();
    ITagsViewModel<IDataFilter> GetShotResultsTagViewModel();
    ITagsViewModel<IDataFilter> GetShotDistancesTagViewModel();
    ITagsViewModel<IDataFilter> GetShotTypesTagViewModel();
    ITagsViewModel<IDataFilter> GetOutOfBoundsTagViewModel();
    ITagsViewModel<IDataFilter> GetGamesTagViewModel();
    ITagsViewModel<IDataFilter> GetPrimaryDefendersTagViewModel();
    ITagsViewModel<IDataFilter> GetPlayTypesSelectionTagViewModel();
    ITagsViewModel<IDataFilter> GetSpreadTagViewModel();
    ITagsViewModel<IDataFilter> GetPeriodTimeTagViewModel();
    ITagsViewModel<IDataFilter> GetDefenseHalfCourtSelectionTagViewModel();
    /// <summary>
    /// Takes the token as a Type, the same type as the CacheSyncToken property of the view model it
    /// returns.
    /// </summary>
    ICustomerTagsSelectionViewModel GetCustomerTagsSelectionViewModel(Type cacheSyncToken);

    #endregion Public API
}
