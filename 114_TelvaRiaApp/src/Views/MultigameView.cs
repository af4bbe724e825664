/*
 * Hosts the multigame heat map: when the view model arrives, the heat map control is handed to the
 * view model and to the zoom preview. A save-to-PDF signal from the tag reports state, acted on
 * only while multigame is active, brings the stats lists up to date, gathers the map and their
 * rows into MultigamePdfArgs and opens the print dialog through the modals service. The user's map
 * view, and zone layout when zones are shown, are held while the dialog is open and put back
 * afterwards.
 */
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using TelvaRia.App.Utilities;
using TelvaRia.App.Views.HeatMap;
using TelvaRia.Controls.HeatMap;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.Services.Modals;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels;
using TelvaRia.Core.ViewModels.Printing.Multigame;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.HeatMap.Contracts;
using Pelberia.Controls.HeatMap.Contracts;
using Pelberia.HeatMap.Model;
using Pelberia.Views;

namespace TelvaRia.App.Views;

public class MultigameView : NavigationViewBase<MultigameViewModel>
{
    private readonly IAppModalsService _modalsService;

    /// <summary>
    /// Loads the markup only; no PDF subscription is made and the modals service stays unset, so
    /// saving to PDF goes through the other constructor.
    /// </summary>
    public MultigameView()
    {
        InitializeComponent();
    }

    public MultigameView(
        IApplicationStateProvider appState,
        ITagReportsStateProvider tagReportsStateProvider,
        IAppModalsService modalsService)
        : this()
    {
        // Each SaveToPdf signal is dropped unless multigame is active at that moment, and is
        // otherwise handled asynchronously by OnSaveToPdf.
        tagReportsStateProvider.SaveToPdf.AsObservable(this)
            .Where(_ => appState.IsMultigameActive())
            .SubscribeAsync(_ => OnSaveToPdf());

        _modalsService = modalsService;
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    protected override void OnViewModelChanged()
    {
        base.OnViewModelChanged();

        var heatMap = this.Get<MultiGameHeatMapControlBase>("heatMap");
        // The view model receives the control found by name in the loaded markup, and the zoom
        // preview is pointed at that same control.
        ViewModel.Init(heatMap);

        var zoomPreview = this.Get<ZoomPreviewControl>("zoomPreview");
        zoomPreview.Host = heatMap;
    }

    private async Task OnSaveToPdf()
    {
        var heatMapStats = this.FindControl<HeatMapStatsView>("heatMapStats");
        // Only the shown list is refreshed and numbered as the filters change; the others are brought up to date here.
        foreach (var view in new[] { heatMapStats.PlayersView, heatMapStats.DefendersView, heatMapStats.PlayTypesView, heatMapStats.ShotsView, heatMapStats.SelectedShotsView })
        {
            view.Refresh();
            HeatMapStatsView.AssignOrderNo(view.Items);
        }

        // Built after the refresh, so each list passes its current filtered rows with fresh order
        // numbers, together with the column orders shown in the stats view.
        var printArgs = new MultigamePdfArgs
        {
            HeatMap = this.FindControl<Control>("heatMap"),
            Players = heatMapStats.PlayersView.Items.OfType<MGFGPStatInfoBase>(),
            Defenders = heatMapStats.DefendersView.Items.OfType<MGFGPStatInfoBase>(),
            PlayTypes = heatMapStats.PlayTypesView.Items.OfType<MGFGPStatInfoBase>(),
            ShotsData = heatMapStats.ShotsView.Items.OfType<MGShotStatInfo>(),
            SelectedShotsData = heatMapStats.SelectedShotsView.Items.OfType<MGShotStatInfo>(),
            PlayersOrderedColumnKeys = heatMapStats.PlayersOrderedColumnKeys,
            ShotsOrderedColumnKeys = heatMapStats.ShotsOrderedColumnKeys
        };

        // Printing switches the map's view and zone layout for each page; the user's are put back once the dialog closes,
        // the view first, so the zones view shows and keeps the layout put back (the heat map view has no layout selected).
        using var zoneDefinition = MultiGameHeatMapControlsHelper.GetMultiGameShowType(this) == MultiGameShowType.Zones
            ? MultiGameHeatMapControlsHelper.PreserveSelectedZoneDefinition(this)
            : null;
        // Using declarations are disposed in reverse order when the method ends, after the awaited
        // dialog has closed: showType first, then the zone definition, which is null and skipped
        // unless the Zones view was shown.
        using var showType = MultiGameHeatMapControlsHelper.PreserveMultiGameShowType(this);
        await _modalsService.OpenPrintMultigameToPdf(printArgs);
    }

    /// <summary>
    /// Maps HeatMapShowType.Underline to the title Underline and every other value to Selection
    /// Preview.
    /// </summary>
    public static IValueConverter QuickViewTitleConverter { get; } = new FuncValueConverter<HeatMapShowType, string>(s => s == HeatMapShowType.Underline
        ? "Underline"
        : "Selection Preview");
}
