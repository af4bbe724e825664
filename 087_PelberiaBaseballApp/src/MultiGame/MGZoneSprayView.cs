/*
 * Builds the zone and spray chart layout for multi-game searches and wires it to the multi-game
 * state provider taken from the Splat locator.
 */
using Splat;

namespace Pelberia.Baseball.App.MultiGame;

/// <summary>
/// Zone and spray chart view for multi-game filtering.
/// </summary>
public sealed class MGZoneSprayView : ZoneSprayViewBase
{
    public MGZoneSprayView()
    {
        InitializeComponent(true);

        // Must follow InitializeComponent, which creates every control passed here.
        this.Init(csvComboBox, pdfComboBox, zoneView, sprayView, infieldSprayView,
            zoneViewPanel, zonePanel, sprayPanel, sprayScale, infieldSprayScale,
            btnIncreaseSize, btnDecreaseSize, btnIncSprayScale, btnDecSprayScale, btnIncInfieldScale, btnDecInfieldScale,
            filterCriteriaText,
            pitchStats,
            Locator.Current.GetService<Pelberia.Baseball.Core.Services.IMultiGameStateProvider>());
    }
}
