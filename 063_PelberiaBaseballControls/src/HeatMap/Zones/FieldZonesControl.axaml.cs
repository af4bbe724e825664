/*
 * A canvas that draws field zones as Path shapes, binds each one to a facet from a facet-group
 * data context, and turns pointer presses into selection requests. The constructor builds the zone
 * paths and indexes them, and the labels, by FieldZone. It swaps path geometry whenever IsBaseball
 * changes. A data context change rebinds the facets and resubscribes to AllFacets. A press becomes
 * a zone through the shared calculator, and the old and proposed selections are raised through
 * SelectionChanged; facets are never changed here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.Media;
using ReactiveUI;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.UIModel;
using Path = Avalonia.Controls.Shapes.Path;

namespace Pelberia.Baseball.Controls.HeatMap.Zones;

public partial class FieldZonesControl : Canvas
{
    internal global::Avalonia.Controls.Panel background;

    private void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        }
        var nameScope = global::Avalonia.Controls.NameScopeExtensions.FindNameScope(this);
        background = nameScope?.Find<global::Avalonia.Controls.Panel>("background");
    }

    /// <summary>
    /// Shared by every instance; Initialize must run before the first press, since OnPointerPressed
    /// dereferences it.
    /// </summary>
    private static Lazy<IFieldZoneCalculator>? _fieldZoneCalculator;

    public static readonly AttachedProperty<bool> ZoneIsSelectedProperty =
        AvaloniaProperty.RegisterAttached<FieldZonesControl, Path, bool>("ZoneIsSelected");

    public static readonly DirectProperty<FieldZonesControl, bool> IsBaseballProperty =
        AvaloniaProperty.RegisterDirect<FieldZonesControl, bool>(nameof(IsBaseball),
            o => o.IsBaseball,
            (o, v) => o.IsBaseball = v);

    /// <summary>
    /// Keyed by FieldZone parsed from each Path name; the Path objects are never replaced, only
    /// their Data.
    /// </summary>
    private readonly IReadOnlyDictionary<FieldZone, Path> _pathsByZone;
    private readonly IReadOnlyDictionary<FieldZone, ContentControl> _labelsByZone;
    private readonly Control _zones;

    private bool _isBaseball = true;

    private IDisposable? _facetsSubscription;

    public static void Initialize(Lazy<IFieldZoneCalculator> fieldZoneCalculator)
    {
        _fieldZoneCalculator = fieldZoneCalculator;
    }

    public bool IsBaseball
    {
        get => _isBaseball;
        set => SetAndRaise(IsBaseballProperty, ref _isBaseball, value);
    }

    public static bool GetZoneIsSelected(Path target) => target.GetValue(ZoneIsSelectedProperty);

    public static void SetZoneIsSelected(Path target, bool value) => target.SetValue(ZoneIsSelectedProperty, value);

    public FieldZonesControl()
    {
        InitializeComponent();

        _zones = FieldZoneControlFactory.Create(_isBaseball);
        background.Children.Add(_zones);

        // Enum.Parse throws if a path name is not a FieldZone member, and ToDictionary throws on a
        // duplicate zone.
        _pathsByZone = _zones.GetLogicalDescendants()
                             .OfType<Path>()
                             .ToDictionary(c => Enum.Parse<FieldZone>(c.Name!));

        // Labels are direct children with class fzLabel whose Tag holds the zone name.
        _labelsByZone = this.Children.OfType<ContentControl>().Where(c => c.Classes.Contains("fzLabel"))
                            .ToDictionary(c => Enum.Parse<FieldZone>(c.Tag!.ToString()!));

        foreach (var zone in _pathsByZone.Values)
        {
            zone.Classes.Add("fieldzone");
            // Binds to the IsSelected of the path's DataContext, which Update sets to the matching
            // facet.
            zone.Bind(ZoneIsSelectedProperty, new Binding(nameof(IFieldZoneFacet.IsSelected)));
        }

        // WhenAnyValue also emits the current value at once. Each emission builds a fresh layout
        // and copies only geometry, so existing paths keep their bindings, classes and data
        // contexts; a zone missing from the new layout throws.
        this.WhenAnyValue(control => control.IsBaseball)
            .Subscribe(isBaseball =>
            {
                var o = FieldZoneControlFactory.Create(isBaseball);
                var dictionary = o.GetLogicalDescendants().OfType<Path>().ToDictionary(c => Enum.Parse<FieldZone>(c.Name!));
                foreach (var kvp in _pathsByZone)
                {
                    kvp.Value.Data = dictionary[kvp.Key].Data;
                }
            });

        PointerPressed += OnPointerPressed;
    }

    public event EventHandler<FieldZoneSelectionChangedEventArgs>? SelectionChanged;

    public static IValueConverter ThicknessConverter { get; } =
        new FuncValueConverter<Thickness, double>(v => v.Top);

    public static IValueConverter FontWeightConverter { get; } =
        new FuncValueConverter<bool, FontWeight>(v => v ? FontWeight.Bold : FontWeight.Normal);

    static FieldZonesControl()
    {
        // Mirrors the attached value onto the :selected pseudo-class so styles can target selected
        // zones.
        ZoneIsSelectedProperty.Changed.AddClassHandler<Path>((p, e) =>
            ((IPseudoClasses)p.Classes).Set(":selected", (bool)e.NewValue!));
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);

        // Drop the old group's subscription so it can no longer push updates into this control.
        _facetsSubscription?.Dispose();
        _facetsSubscription = null;

        if (DataContext is not IFieldZoneFacetGroup vm)
        {
            return;
        }

        Update(vm);

        // Reruns Update whenever AllFacets is replaced by a non-null collection.
        _facetsSubscription = vm.WhenAnyValue(vmm => vmm.AllFacets)
          .Where(w => w is not null)
          .Subscribe(_ => Update(vm));
    }

    private void Update(IFieldZoneFacetGroup vm)
    {
        vm.AllFacets.DoNow(facet =>
        {
            // Throws if a facet's zone has no path or no label.
            _pathsByZone[facet.Model].DataContext = facet;
            _labelsByZone[facet.Model].Content = facet;
        });
    }

    private void OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        var c = (Visual)sender!;
        var point = e.GetPosition(c);

        // Dividing by DesiredSize gives fractions of the control's size; a press at (150, 100) on
        // a 300 by 200 control passes 0.5 and 0.5.
        CoordinatesHelper.Field.ConvertVisualPositionToMlbPosition(
            IsBaseball,
            point.X / this.DesiredSize.Width,
            point.Y / this.DesiredSize.Height,
            out var x,
            out var y);

        var selectedZone = _fieldZoneCalculator!.Value.CalculateFieldZone(IsBaseball, x, y);

        // None means the press fell outside every zone.
        if (selectedZone == FieldZone.None)
        {
            return;
        }

        var forInvoke = SelectionChanged;

        if (forInvoke is null)
        {
            return;
        }

        // A press on a zone with no facet in the current group is ignored.
        if (DataContext is not IFieldZoneFacetGroup vm ||
            vm.AllFacets.FirstOrDefault(f => f.Model == selectedZone) is not {} selectedFacet)
        {
            return;
        }

        // Snapshot of the current selection; the pressed facet is toggled in a copy. With A and B
        // selected, pressing B proposes {A}, pressing C proposes {A, B, C}.
        var selectedFacets = vm.AllFacets.Where(f => f.IsSelected)
                               .ToArray();

        var newSelected = selectedFacets.ToList();

        if (selectedFacet.IsSelected)
        {
            newSelected.Remove(selectedFacet);
        }
        else
        {
            newSelected.Add(selectedFacet);
        }

        // Only the handler decides whether to apply the proposed selection.
        forInvoke(this, new FieldZoneSelectionChangedEventArgs(selectedFacets, newSelected));
    }
}
