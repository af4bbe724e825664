/*
 * Builds the multi-game zone and spray chart view: it loads the markup, tags the spray chart with
 * the "multipractice" style class, then passes its named controls and a multi-practice state
 * provider to the shared base setup.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using Avalonia.Layout;
using Avalonia.Styling;
using ReactiveUI;
using Splat;
using System.Reactive.Disposables;
using Avalonia.Data;

namespace Pelberia.Baseball.App.MultiGame;

/// <summary>
/// Zone and spray chart view for multi-game filtering.
/// </summary>
public sealed partial class MPZoneSprayView : ZoneSprayViewBase
{
    public MPZoneSprayView()
    {
        // Creates the named controls, so it must run before they are styled or passed to Init.
        InitializeComponent(true);

        // Mark this spray chart as multi-practice mode
        sprayView.sprayChart.Classes.Add("multipractice");

        // The state provider is resolved from Splat's locator, which returns null when no service
        // is registered.
        this.Init(csvComboBox, pdfComboBox, zoneView, sprayView, infieldSprayView,
            zoneViewPanel, zonePanel, sprayPanel, sprayScale, infieldSprayScale,
            btnIncreaseSize, btnDecreaseSize, btnIncSprayScale, btnDecSprayScale, btnIncInfieldScale, btnDecInfieldScale,
            filterCriteriaText,
            pitchStats,
            Locator.Current.GetService<Pelberia.Baseball.Core.Services.IMultiPracticeStateProvider>());
    }
}
