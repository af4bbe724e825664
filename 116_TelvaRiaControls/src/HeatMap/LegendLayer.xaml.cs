/*
 * Builds the legend panel of a multi-game heat map and keeps its controls in step with the host
 * control it sits on. When the host is set, OnHostChanged builds three groups of selectable items:
 * zone definitions, zone item on/off and FGA on/off. Each item reads and writes one host property
 * through delegates. It also binds the checkboxes and the brush combo to host properties.
 * InitSelectionStates makes each group behave like radio buttons, and UpdateSelectionStates
 * resyncs a group's cached states when the matching host property changes. OnHostChanged relies on
 * the named controls fetched in the constructor, and OnHeatMapShowTypeChanged refreshes the
 * enabled state, foreground brush and which zone view is shown.
 */
using TelvaRia.Model.Extensions;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using ReactiveUI;
using TelvaRia.Controls.HeatMap.Converters;
using TelvaRia.Model;
using TelvaRia.Model.HeatMap.Contracts;
using Pelberia.Controls;
using Pelberia.Controls.Converters;
using Pelberia.Controls.HeatMap.Contracts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;

namespace TelvaRia.Controls.HeatMap;

public class LegendLayer : HeatMapLayerControl
{
    /// <summary>
    /// These strings are the Name values of the three zone definition items, which are what
    /// GetSelectedZoneDefinitionNameOrDefault returns and SetSelectedZoneDefinition matches.
    /// </summary>
    public const string ShootingMainZones = "11";
    public const string ShootingZonesName = "16";
    public const string ShootingSubZonesName = "40";

    private ItemsControl zoneDefinitionsItemsControl;
    private ItemsControl zonesHeatMapItemsControl;
    private ItemsControl fgaVisibilityItemsControl;

    private CheckBox chkDisplayLeagueAverage;
    private CheckBox chkDisplayNumbers;
    private CheckBox chkDisplayPercentages;
    private ComboBox cboAttempts;
    private ComboBox zonesCombo;
    private ComboBox brushesCombo;
    private RadioSwitchControl shapeTypesSwitch;
    private ContentControl zonesView;
    private ContentControl shapesView;

    /// <summary>
    /// Created in OnHostChanged and used as the ItemsSource of the matching items controls, so they
    /// are null until a host is set.
    /// </summary>
    private SelectableUIState<MultiGameHeatMapControlBase>[] _zonesHeatMapItems;
    private SelectableUIState<MultiGameHeatMapControlBase>[] _zoneDefinitionsItems;
    private SelectableUIState<MultiGameHeatMapControlBase>[] _fgaVisibilityItems;

    public LegendLayer()
    {
        InitializeComponent();

        // Each field name doubles as the element name looked up in the loaded XAML, so renaming a
        // field without renaming the element breaks the lookup.
        zoneDefinitionsItemsControl = this.Get<ItemsControl>(nameof(zoneDefinitionsItemsControl));
        zonesHeatMapItemsControl = this.Get<ItemsControl>(nameof(zonesHeatMapItemsControl));
        fgaVisibilityItemsControl = this.Get<ItemsControl>(nameof(fgaVisibilityItemsControl));
        chkDisplayLeagueAverage = this.Get<CheckBox>(nameof(chkDisplayLeagueAverage));
        chkDisplayNumbers = this.Get<CheckBox>(nameof(chkDisplayNumbers));
        chkDisplayPercentages = this.Get<CheckBox>(nameof(chkDisplayPercentages));
        cboAttempts = this.Get<ComboBox>(nameof(cboAttempts));
        zonesCombo = this.Get<ComboBox>(nameof(zonesCombo));
        brushesCombo = this.Get<ComboBox>(nameof(brushesCombo));
        zonesView = this.Get<ContentControl>(nameof(zonesView));
        shapesView = this.Get<ContentControl>(nameof(shapesView));

        // GetObservable emits the current value first, so the selection is cleared once at
        // construction and again every time the drop-down closes.
        zonesCombo.GetObservable(ComboBox.IsDropDownOpenProperty).Where(v => !v).Subscribe(_ => zonesCombo.SelectedIndex = -1);

        shapeTypesSwitch = this.Get<RadioSwitchControl>("zonesShapeTypesSwitch");
        // Changing the shape type while the zones drop-down is open closes it; the Where filter
        // skips the write when it is already closed.
        shapeTypesSwitch.GetObservable(RadioSwitchControl.IsCheckedProperty).Where(_ => zonesCombo.IsDropDownOpen).Subscribe(_ => zonesCombo.IsDropDownOpen = false);
    }

    /// <summary>
    /// Left empty so this layer runs no sizing step of its own.
    /// </summary>
    protected override void SetSize()
    {
        return;
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    /// <summary>
    /// Returns the selected item's name, else the first item's name, else null when there are no
    /// items, as before OnHostChanged sets ItemsSource.
    /// </summary>
    public string GetSelectedZoneDefinitionNameOrDefault()
    {
        var items = zoneDefinitionsItemsControl.Items.OfType<SelectableUIState<MultiGameHeatMapControlBase>>();
        string? zoneDefinitionName = items.FirstOrDefault(i => i.IsSelected)?.Name;
        if (zoneDefinitionName != null)
            return zoneDefinitionName;
        var firstOrDefault = items.FirstOrDefault();
        if (firstOrDefault == null)
            return null;
        return firstOrDefault.Name;
    }

    /// <summary>
    /// An unknown name is ignored. A match set to true writes its HeatMapShowType to the host, and
    /// the InitSelectionStates subscription clears its siblings.
    /// </summary>
    public void SetSelectedZoneDefinition(string definitionName)
    {
        var zoneDefinitions = zoneDefinitionsItemsControl.Items.OfType<SelectableUIState<MultiGameHeatMapControlBase>>()
            .FirstOrDefault(d => d.Name == definitionName);

        if (zoneDefinitions is not null)
        {
            zoneDefinitions!.IsSelected = true;
        }
    }

    /// <summary>
    /// Makes a group mutually exclusive: when any item turns true, every other item is set false,
    /// e.g. picking "Off" clears "On". Clearing calls only SetIsSelectedFunc, never
    /// SetIsSelectedActiveFunc, so only the chosen item writes to the host.
    /// </summary>
    private void InitSelectionStates<T>(IEnumerable<SelectableUIState<T>> items)
    {
        foreach (SelectableUIState<T> item in items)
        {
            item.WhenAny(vm => vm.IsSelected, _ => item).Where(v => v.IsSelected).Subscribe(v =>
            {
                foreach (SelectableUIState<T> i in items.Except(new[] { v }))
                {
                    i.IsSelected = false;
                }
            });
        }
    }

    /// <summary>
    /// Recomputes each item from the host and re-sets only those whose cached state differs;
    /// re-setting to true reruns that item's host write.
    /// </summary>
    private void UpdateSelectionStates<T>(IEnumerable<SelectableUIState<T>> items)
    {
        foreach (SelectableUIState<T> item in items)
        {
            item.RaiseIsSelectedIfNeeded();
        }
    }

    protected override void OnHostChanged()
    {
        base.OnHostChanged();
        // The host must be a MultiGameHeatMapControlBase; otherwise mghm is null and the next line
        // fails.
        MultiGameHeatMapControlBase mghm = Host as MultiGameHeatMapControlBase;
        IObservable<HeatMapShowType> heatMapShowTypeObservable = mghm.GetObservable(MultiGameHeatMapControlBase.HeatMapShowTypeProperty);
        IObservable<ZoneTemplateType> zoneTemplateTypeObservable = mghm.GetObservable(MultiGameHeatMapControlBase.ZoneTemplateTypeProperty);

        _zoneDefinitionsItems = new[]
        {
            CreateZoneDefinitionItem(ShootingMainZones, HeatMapShowType.HeatMapShooting),
            CreateZoneDefinitionItem(ShootingZonesName, HeatMapShowType.HeatMapShootingZones),
            CreateZoneDefinitionItem(ShootingSubZonesName, HeatMapShowType.HeatMapShootingSubZones)
        };

        InitSelectionStates(_zoneDefinitionsItems);
        // When the host's show type changes, e.g. to HeatMapShootingZones, the item named "16"
        // becomes selected and the others are cleared.
        heatMapShowTypeObservable.Subscribe(_ => UpdateSelectionStates(_zoneDefinitionsItems));

        _zonesHeatMapItems = new[]
        {
            CreateZoneHeatMapItem("On", true),
            CreateZoneHeatMapItem("Off", false)
        };

        // The shape type switch is enabled only while the "On" zone item is selected.
        _zonesHeatMapItems.First().WhenAnyValue(i => i.IsSelected)
            .Subscribe(v => shapeTypesSwitch.IsEnabled = v);

        InitSelectionStates(_zonesHeatMapItems);
        // This group is resynced when ObjectsLayer visibility changes, although its items read
        // HeatMapZoneItemsState.
        mghm.ObjectsLayer.WhenAnyValue(v => v.IsVisible).Subscribe(_ => UpdateSelectionStates(_zonesHeatMapItems));

        _fgaVisibilityItems = new[]
        {
            CreateFGAVisibilityItem("On", true),
            CreateFGAVisibilityItem("Off", false),
        };

        InitSelectionStates(_fgaVisibilityItems);
        zoneTemplateTypeObservable.Subscribe(_ => UpdateSelectionStates(_fgaVisibilityItems));

        // ItemsSource is assigned after the selection subscriptions exist, so the UI starts from
        // already linked items.
        fgaVisibilityItemsControl.ItemsSource = _fgaVisibilityItems;
        zoneDefinitionsItemsControl.ItemsSource = _zoneDefinitionsItems;
        zonesHeatMapItemsControl.ItemsSource = _zonesHeatMapItems;

        // When zone items return to Default while league average is checked, the template drops
        // its league average variant but keeps its defaults flag, e.g.
        // ShootingWithoutDefaults_LeagueAverage becomes ShootingWithoutDefaults.
        mghm.WhenAnyValue(vm => vm.HeatMapZoneItemsState)
            .Where(zoneItemsState => zoneItemsState == HeatMapZoneItemsState.Default && chkDisplayLeagueAverage.IsChecked.GetValueOrDefault())
            .Subscribe(_ => mghm.ZoneTemplateType = GetSetZoneTemplateType(null, false));

        // Forward maps the template to IsLeagueAverage; back maps the checkbox to a template that
        // keeps the host's current defaults flag.
        TwoWayFuncValueConverter<ZoneTemplateType, bool> leagueAverageConverter
            = new(v => v.IsLeagueAverage(), v => GetSetZoneTemplateType(null, v));

        chkDisplayLeagueAverage.Bind(ToggleButton.IsCheckedProperty, new Binding("ZoneTemplateType", BindingMode.Default) { Source = Host, Mode = BindingMode.TwoWay, Converter = leagueAverageConverter });
        // The league average checkbox is visible only while zone items are in HideAll.
        chkDisplayLeagueAverage.Bind(Visual.IsVisibleProperty, mghm.WhenAnyValue(v => v.HeatMapZoneItemsState, (v) => v == HeatMapZoneItemsState.HideAll));

        chkDisplayNumbers.Bind(ToggleButton.IsCheckedProperty, new Binding("DisplayNumbers", BindingMode.Default) { Mode = BindingMode.TwoWay, Source = Host });
        chkDisplayPercentages.Bind(ToggleButton.IsCheckedProperty, new Binding("DisplayPercentages", BindingMode.Default) { Mode = BindingMode.TwoWay, Source = Host });

        // Maps the host's selected key to the BrusheSetTypes entry with that key and back to its
        // key; First throws if no entry has the key.
        TwoWayFuncValueConverter<string, KeyValuePair<string, Tuple<HeatMapZoneConverterBrushInfo[], HeatMapZoneConverterBrushInfo[]>>> brushSetTypesConverter = new
        (
            key => (Host as MultiGameHeatMapControlBase).BrusheSetTypes.First(v => v.Key == key),
            v => v.Key
        );

        // The item list is bound before SelectedItem, so the entry produced by the converter is
        // already among the combo's items.
        brushesCombo.Bind(ItemsControl.ItemsSourceProperty, new Binding("BrusheSetTypes", BindingMode.Default) { Source = Host });

        brushesCombo.Bind(SelectingItemsControl.SelectedItemProperty, new Binding("SelectedBrushSetKey", BindingMode.Default)
        {
            Source = Host,
            Converter = brushSetTypesConverter,
            Mode = BindingMode.TwoWay
        });

        // Also runs once right away, since GetObservable emits the current show type on subscribe.
        heatMapShowTypeObservable.Subscribe(_ => OnHeatMapShowTypeChanged());
    }

    /// <summary>
    /// "On" is selected while the host's zone items state is Default; selecting "On" or "Off"
    /// writes Default or HideAll.
    /// </summary>
    private SelectableUIState<MultiGameHeatMapControlBase> CreateZoneHeatMapItem(string name, bool value)
    {
        return new SelectableUIState<MultiGameHeatMapControlBase>(Host as MultiGameHeatMapControlBase)
        {
            Name = name,
            GetIsSelectedFunc = c => GetIsObjectsLayerVisible(c) == value,
            SetIsSelectedActiveFunc = c => SetIsObjectsLayerVisible(c, value, false),
        };
    }

    private bool GetIsObjectsLayerVisible(MultiGameHeatMapControlBase host) => host.HeatMapZoneItemsState == HeatMapZoneItemsState.Default;

    private void SetIsObjectsLayerVisible(MultiGameHeatMapControlBase host, bool value, bool force = false)
    {
        host.HeatMapZoneItemsState = value ? HeatMapZoneItemsState.Default : HeatMapZoneItemsState.HideAll;

        // Refreshes the dependent controls immediately after the state write.
        OnHeatMapShowTypeChanged();
    }

    private SelectableUIState<MultiGameHeatMapControlBase> CreateZoneDefinitionItem(string name, HeatMapShowType type)
    {
        return new SelectableUIState<MultiGameHeatMapControlBase>(Host as MultiGameHeatMapControlBase)
        {
            Name = name,
            GetIsSelectedFunc = c => c.HeatMapShowType == type,
            SetIsSelectedActiveFunc = c => c.HeatMapShowType = type,
        };
    }

    /// <summary>
    /// An item is selected when the template's HaveDefaults equals its value; selecting it keeps
    /// the current league average flag.
    /// </summary>
    private SelectableUIState<MultiGameHeatMapControlBase> CreateFGAVisibilityItem(string name, bool value)
    {
        return new SelectableUIState<MultiGameHeatMapControlBase>(Host as MultiGameHeatMapControlBase)
        {
            Name = name,
            GetIsSelectedFunc = c => (Host as MultiGameHeatMapControlBase).ZoneTemplateType.HaveDefaults() == value,
            SetIsSelectedActiveFunc = c => SetZoneTemplateType(value, (Host as MultiGameHeatMapControlBase).ZoneTemplateType.IsLeagueAverage())
        };
    }

    /// <summary>
    /// A null fgaVisibility keeps the current template's HaveDefaults. The two flags then pick one
    /// of four templates, e.g. (false, true) gives ShootingWithoutDefaults_LeagueAverage.
    /// </summary>
    private ZoneTemplateType GetSetZoneTemplateType(bool? fgaVisibility, bool leagueAverage)
    {
        var haveDefaults = fgaVisibility.GetValueOrDefault(false);
        if (!fgaVisibility.HasValue)
            haveDefaults = (Host as MultiGameHeatMapControlBase).ZoneTemplateType.HaveDefaults();

        // The initial value is replaced in both branches below.
        var zoneTemplateType = ZoneTemplateType.Shooting;
        if (haveDefaults)
        {
            zoneTemplateType = leagueAverage ? ZoneTemplateType.ShootingLeagueAverage : ZoneTemplateType.Shooting;
        }
        else
        {
            zoneTemplateType = leagueAverage ? ZoneTemplateType.ShootingWithoutDefaults_LeagueAverage : ZoneTemplateType.ShootingWithoutDefaults;
        }

        return zoneTemplateType;
    }

    private void SetZoneTemplateType(bool? fgaVisibility, bool leagueAverage)
    {
        (Host as MultiGameHeatMapControlBase).ZoneTemplateType = GetSetZoneTemplateType(fgaVisibility, leagueAverage);
    }

    private ShootingZonesLayer GetZonesLayer() => (Host as MultiGameHeatMapControlBase).ZonesLayer as ShootingZonesLayer;

    /// <summary>
    /// Casts to MultiGameHeatMapControl, a narrower type than the one used elsewhere in this class.
    /// </summary>
    private HeatMapShowType HeatMapShowType => (Host as MultiGameHeatMapControl).HeatMapShowType;

    private void OnHeatMapShowTypeChanged()
    {
        // Zones count as visible when the host's ObjectsLayer is visible, and that drives both the
        // attempts combo and the zones foreground brush.
        bool zonesVisible = (Host as MultiGameHeatMapControlBase).ObjectsLayer.IsVisible;

        cboAttempts.IsEnabled = zonesVisible;

        zonesView.Foreground = GetHostResource<Brush>(zonesVisible ? "HMForegroundBrush" : "HMDisabledForegroundBrush");

        // The zones combo and the shapes view swap: exactly one of them is visible, depending on
        // whether the show type is Shooting.
        zonesCombo.IsVisible = HeatMapShowType != HeatMapShowType.Shooting;
        shapesView.IsVisible = HeatMapShowType == HeatMapShowType.Shooting;
    }

    /// <summary>
    /// Looks the key up only in the host's own Resources dictionary and casts the result directly
    /// to T.
    /// </summary>
    private T GetHostResource<T>(string key) => (T)(Host as Control).Resources[key];

    /// <summary>
    /// Clears the selection on close, as the constructor's IsDropDownOpen subscription does.
    /// </summary>
    private void zonesCombo_DropDownClosed(object sender, EventArgs e)
    {
        this.zonesCombo.SelectedItem = null;
    }

    /// <summary>
    /// Installs the forward conversion. Without a DataContext the value passes through; otherwise
    /// it is turned into an int index into ValuesTitles, e.g. 2 gives ValuesTitles[2].
    /// </summary>
    private void ProxyConverter_Initialized(object sender, EventArgs e)
    {
        var conv = sender as TelvaRia.Controls.HeatMap.Converters.ProxyConverter;

        conv.ForwardConversion = (v, a, d, c) =>
        {
            if (conv.DataContext == null)
                return v;

            return (conv.DataContext as AttempsOptionsInfoEx).ValuesTitles[Convert.ToInt32(v)];
        };

    }

    /// <summary>
    /// One selectable choice over a shared parameter: its getter delegate derives the state, its
    /// setter delegates apply it, and the result is cached and announced through PropertyChanged.
    /// </summary>
    public class SelectableUIState<T> : INotifyPropertyChanged
    {
        private T _param;
        /// <summary>
        /// Null means the state has not been computed yet.
        /// </summary>
        private bool? _isSelectedState = default;

        public SelectableUIState(T param) { _param = param; }

        public event PropertyChangedEventHandler? PropertyChanged;

        private void RaisePropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        public bool IsSelected
        {
            // The first read calls GetIsSelectedFunc and caches the result. Later reads return the
            // cache until it is resynced or reset, so GetIsSelectedFunc must be set before any
            // read.
            get => _isSelectedState ?? (_isSelectedState = GetIsSelectedFunc.Invoke(_param)).GetValueOrDefault();
            set
            {
                // The cache is updated before the callbacks run, so they read the new value.
                // SetIsSelectedActiveFunc runs only for true, while SetIsSelectedFunc runs for
                // both, and the change event is raised even when the value is unchanged.
                _isSelectedState = value;
                if (value && SetIsSelectedActiveFunc != null)
                    SetIsSelectedActiveFunc(_param);
                if (SetIsSelectedFunc != null)
                    SetIsSelectedFunc(_param, value);
                RaisePropertyChanged(nameof(IsSelected));
            }
        }

        public void RaiseIsSelectedIfNeeded()
        {
            // An uncomputed cache (null) never equals v, so the first call always assigns.
            bool v = GetIsSelectedFunc.Invoke(_param);
            if (_isSelectedState != v)
                IsSelected = v;
        }

        public void ResetIsSelectedState()
        {
            // Clearing the cache makes the getter recompute from the parameter; the setter then
            // reapplies that value, rerunning the host write when it is true, and raises the
            // change event.
            _isSelectedState = null;
            IsSelected = IsSelected;
        }

        public string? Name { get; set; }

        public Func<T, bool>? GetIsSelectedFunc { get; set; }

        public Action<T>? SetIsSelectedActiveFunc { get; set; }

        public Action<T, bool>? SetIsSelectedFunc { get; set; }
    }
}
