/*
 * Base for a data panel report. It holds the data, navigation, notification and panel-state
 * services that its row view models reach through it. It derives display values from the report's
 * main player filter: the player name, the strikeout column header and the pitcher flag. These are
 * recomputed whenever the model changes, and the player name also when the filter state reports an
 * applied or completed filter.
 */
using System;
using Pelberia.Baseball.Model.DatePanel;
using Pelberia.Baseball.Model.DataPanel;
using Avalonia.Controls;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Core.Services;
using Pelberia.Common;
using Pelberia.Baseball.Resources.Core;
using ReactiveUI;
using System.Windows;
using Pelberia.Common.Services;
using Pelberia.Baseball.Core;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Common.ViewModels;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel;

public abstract class ReportViewModel<TReport> : RoutableViewModelBase<TReport>
    where TReport : IReportData
{
    internal IDataService DataProvider { get; }
    internal INavigationStateProvider NavigationService { get; }
    internal INotificationService NotificationService { get; }
    internal IDataPanelStateProvider DataPanelState { get; }

    private string _strikeout;
    private string _kStrikeout;
    private string _playerName;
    private bool _isPitcher;

    protected ReportViewModel(IDataService dataProvider, INavigationStateProvider navigationStateProvider, INotificationService notificationService, IDataPanelStateProvider dataPanelState, IDataFilterStateProvider dataFilterState)
    {
        // The four stored services are required; dataFilterState is used only inside this
        // constructor to subscribe.
        if (dataProvider == null)
            throw new ArgumentNullException(nameof(dataProvider));
        if (navigationStateProvider == null)
            throw new ArgumentNullException(nameof(navigationStateProvider));
        if (notificationService == null)
            throw new ArgumentNullException(nameof(notificationService));
        if (dataPanelState == null)
            throw new ArgumentNullException(nameof(dataPanelState));

        DataProvider = dataProvider;
        NavigationService = navigationStateProvider;
        NotificationService = notificationService;
        DataPanelState = dataPanelState;
        // Both subscriptions are disposed with this view model, and they refresh only PlayerName,
        // reading it from the current Model rather than from the event value.
        dataFilterState.FilterApplied.ListenIncludeLatest(this, _ => UpdatePlayerName()).DisposeWith(this);
        dataFilterState.CompleteFilter.ListenIncludeLatest(this, _ => UpdatePlayerName()).DisposeWith(this);
    }

    /// <summary>
    /// Runs after the base handling, so the derived values are read from the new Model.
    /// </summary>
    protected override void OnModelChanged()
    {
        base.OnModelChanged();
        UpdatePlayerName();
        UpdateColumnsName();
        UpdatePlayerType();
    }

    private void UpdatePlayerName()
    {
        // Like the other updates, a null DataFilter or MainPlayerFilter leads to an empty name.
        PlayerName = Model?.DataFilter?.MainPlayerFilter?.Name ?? string.Empty;
    }

    private void UpdateColumnsName()
    {
        // IsPitcher() == true treats a missing filter as not a pitcher, which gives the K header;
        // the ?? fallback applies only to the K branch.
        KStrikeout = Model?.DataFilter?.MainPlayerFilter?.IsPitcher() == true
            ? global::Pelberia.Baseball.Resources.Core.DataPanel.KPitcher
            : global::Pelberia.Baseball.Resources.Core.DataPanel.K ?? string.Empty;
    }

    private void UpdatePlayerType()
    {
        // A null DataFilter or MainPlayerFilter yields false.
        IsPitcher = Model?.DataFilter?.MainPlayerFilter?.IsPitcher() == true;
    }

    public string Strikeout
    {
        get => _strikeout;
        set => this.RaiseAndSetIfChanged(ref _strikeout, value);
    }

    public string KStrikeout
    {
        get => _kStrikeout;
        set => this.RaiseAndSetIfChanged(ref _kStrikeout, value);
    }

    public string PlayerName
    {
        get => _playerName;
        set => this.RaiseAndSetIfChanged(ref _playerName, value);
    }

    public bool IsPitcher
    {
        get => _isPitcher;
        set => this.RaiseAndSetIfChanged(ref _isPitcher, value);
    }
}
