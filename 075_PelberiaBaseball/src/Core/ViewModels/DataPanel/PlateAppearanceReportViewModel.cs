/*
 * Shows a plate appearance report as one row per player that expands into that player's pitch type
 * rows. A model change rebuilds Results from the results without the PitchType flag. The
 * ItemChanged subscription inserts or removes child rows whenever a row's IsExpanded flag changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common.Services;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel;

public sealed class PlateAppearanceReportViewModel : ReportViewModel<PlateAppearanceReport>
{
    private readonly IConfigurationProvider _configurationProvider;

    public PlateAppearanceReportViewModel(
        IDataService dataProvider,
        INavigationStateProvider navigationStateProvider,
        INotificationService notificationService,
        IDataPanelStateProvider dataPanelState,
        IDataFilterStateProvider dataFilterState,
        IConfigurationProvider configurationProvider)
        : base(
            dataProvider,
            navigationStateProvider,
            notificationService,
            dataPanelState,
            dataFilterState)
    {
        _configurationProvider = configurationProvider ?? throw new ArgumentNullException(nameof(configurationProvider));
        Results.ItemChanged
            .Where(e => e.PropertyName == nameof(e.Sender.IsExpanded))
            .Subscribe(e => OnExpanded(e.Sender, e.Sender.IsExpanded));
    }

    /// <summary>
    /// Change tracking lets ItemChanged report IsExpanded changes of listed lines.
    /// </summary>
    public IReactiveList<PlateAppearanceReportLineViewModel> Results { get; } = new ReactiveList<PlateAppearanceReportLineViewModel> { ChangeTrackingEnabled = true };

    protected override void OnModelChanged()
    {
        base.OnModelChanged();
        // A null model leaves the current rows in place.
        if (Model == null)
            return;
        Results.Clear();
        // Player rows are those whose ResultType lacks the PitchType bit, ordered by player, all
        // collapsed.
        Results.AddRange(Model.Results.Where(r => (r.ResultType & PlayerPitchTypeReportResult.PitchType) == 0)
            .OrderBy(r => r.Player).Select(r => new PlateAppearanceReportLineViewModel(this, r)));
    }

    public override void SetModel(object model)
    {
        // Models of other types are ignored, so the base class is only handed a
        // PlateAppearanceReport.
        if (!(model is PlateAppearanceReport))
            return;
        base.SetModel(model);
    }

    private void OnExpanded(PlateAppearanceReportLineViewModel viewModel, bool expanded)
    {
        // Pitch type rows have no children, so their flag changes are ignored.
        if (viewModel.IsPitchType)
            return;
        var index = Results.IndexOf(viewModel);
        // The player's pitch type rows, ordered by the sort index and then by pitch type, go right
        // after the player row.
        if (viewModel.IsExpanded)
            Results.InsertRange(index + 1, Model.Results.Where(r => Equals(r.Player, viewModel.Model.Player) &&
                                                                    (r.ResultType & PlayerPitchTypeReportResult.PitchType) > 0)
                .OrderBy(r => r.PitchType.GetTypeSortIndex(_configurationProvider.IsBaseball))
                .ThenBy(t => t.PitchType).Select(r => new PlateAppearanceReportLineViewModel(this, r)));
        else
        {
            // Collapse counts that player's pitch type rows anywhere in the list and removes that
            // many below the row, relying on them sitting there. For example, four such rows under
            // a player at index 2 remove indices 3 to 6.
            var count = Results.Count(vm => Equals(vm.Model.Player, viewModel.Model.Player) &&
                                            (vm.Model.ResultType & PlayerPitchTypeReportResult.PitchType) > 0);
            Results.RemoveRange(index + 1, count);
        }
    }
}
