/*
 * Keeps a two-pane Grid layout (first pane, splitter, second pane) in step with whether each
 * pane's SplitPaneContent is empty. Once the Grid is initialized, the behavior captures the Grid's
 * first three row or column definitions, then watches each pane's IsEmpty value. On every change
 * it shows or hides the panes and splitter, swaps their definitions in or out of the Grid, and
 * re-points each control's Grid row or column index. Derived classes choose rows or columns by
 * supplying the definition list, the info objects, the optional collapsed definitions and the
 * attached-property setter.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Xaml.Interactivity;
using ReactiveUI;
using Pelberia.Themes.Avalonia.Controls;
using Grid = Avalonia.Controls.Grid;

namespace Pelberia.Themes.Avalonia.Behaviors;

/// <summary>
/// Holds only the three bindable parts (two content presenters and a splitter) so they can be set
/// in XAML without naming the generic arguments.
/// </summary>
public class BaseSplitPaneBehavior : Behavior<Grid>
{
    public static readonly StyledProperty<ContentPresenter> Container1Property =
        AvaloniaProperty.Register<BaseSplitPaneBehavior, ContentPresenter>(
            nameof(Container1));

    public ContentPresenter Container1
    {
        get => GetValue(Container1Property);
        set => SetValue(Container1Property, value);
    }

    public static readonly StyledProperty<ContentPresenter> Container2Property =
        AvaloniaProperty.Register<BaseSplitPaneBehavior, ContentPresenter>(
            nameof(Container2));

    public ContentPresenter Container2
    {
        get => GetValue(Container2Property);
        set => SetValue(Container2Property, value);
    }

    public static readonly StyledProperty<GridSplitter> SplitterProperty =
        AvaloniaProperty.Register<BaseSplitPaneBehavior, GridSplitter>(
            nameof(Splitter));

    public GridSplitter Splitter
    {
        get => GetValue(SplitterProperty);
        set => SetValue(SplitterProperty, value);
    }
}

/// <summary>
/// Assumes the Grid declares exactly three definitions, in order first pane, splitter, second pane,
/// and that each presenter's Content is a SplitPaneContent.
/// </summary>
public abstract class BaseSplitPaneBehavior<TInfo, TDefinition> : BaseSplitPaneBehavior
    where TInfo : ColumnOrRowInfo<TDefinition>
    where TDefinition : DefinitionBase
{
    /// <summary>
    /// Each info pairs a control with its original definition, optional collapsed definition and
    /// its slot index (0, 1 or 2).
    /// </summary>
    private TInfo? _container1Info;
    private TInfo? _splitterInfo;
    private TInfo? _container2Info;
    /// <summary>
    /// Owns the Initialized and IsEmpty subscriptions; it is disposed on detach and replaced on
    /// each attach so old handlers do not keep firing.
    /// </summary>
    private CompositeDisposable? _subscriptions;

    protected override void OnAttached()
    {
        base.OnAttached();

        _subscriptions?.Dispose();
        _subscriptions = new CompositeDisposable();

        if (AssociatedObject == null)
        {
            return;
        }

        // Reading the definitions needs a fully built Grid, so initialization waits for the
        // Initialized event when the Grid is not ready yet.
        if (AssociatedObject.IsInitialized)
        {
            Initialize();
        }
        else
        {
            var assocObject = AssociatedObject;
            Observable.FromEventPattern(h => assocObject.Initialized += h, h => assocObject.Initialized -= h)
                .Subscribe(_ => Initialize())
                .DisposeWith(_subscriptions);
        }
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        _subscriptions?.Dispose();
        _subscriptions = null;
    }

    private void Initialize()
    {
        var definitions = GetDefinitionsFromAssociatedObject();

        if (AssociatedObject is null)
        {
            return;
        }

        // The infos are created only once, because later runs may find the definition list already
        // shrunk or holding collapsed definitions, so indexes 0 to 2 would no longer be the
        // originals.
        if (_container1Info == null || _splitterInfo == null || _container2Info == null)
        {
            _container1Info = CreateInfo(Container1, definitions[0], GetCollapsedDefinition(Container1), 0);
            _splitterInfo = CreateInfo(Splitter, definitions[1], null, 1);
            _container2Info = CreateInfo(Container2, definitions[2], GetCollapsedDefinition(Container2), 2);
        }

        // ReSharper disable once PossibleNullReferenceException
        Subscribe(GetSplitPane(Container1));
        // ReSharper disable once PossibleNullReferenceException
        Subscribe(GetSplitPane(Container2));

        UpdateVisibilities();
    }

    private void Subscribe(SplitPaneContent content)
    {
        // Skip(1) drops the value WhenAnyValue emits at once on subscription, since Initialize
        // calls UpdateVisibilities itself right after subscribing.
        content.WhenAnyValue(x => x.IsEmpty)
            .Skip(1)
            .Subscribe(_ => UpdateVisibilities())
            .DisposeWith(_subscriptions);
    }


    private void UpdateVisibilities()
    {
        var isEmpty1 = GetSplitPane(Container1).IsEmpty;
        var isEmpty2 = GetSplitPane(Container2).IsEmpty;

        // An empty pane stays visible when it has a collapsed definition, so its reduced row or
        // column is still shown instead of vanishing.
        Container1.IsVisible = !isEmpty1 || _container1Info!.CollapsedDefinition != null;
        Container2.IsVisible = !isEmpty2 || _container2Info!.CollapsedDefinition != null;

        Splitter.IsVisible = Container1.IsVisible && Container2.IsVisible;

        // Definitions are handled in slot order 0, 1, 2 so each insert at its clamped index lands
        // after any earlier slot already put back.
        AddOrRemoveDefinition(_container1Info!, isEmpty1);
        AddOrRemoveDefinition(_splitterInfo!, !Splitter.IsVisible);
        AddOrRemoveDefinition(_container2Info!, isEmpty2);

        UpdateRowOrColumnAttachedProperty(_container1Info!);
        UpdateRowOrColumnAttachedProperty(_splitterInfo!);
        UpdateRowOrColumnAttachedProperty(_container2Info!);
    }

    /// <summary>
    /// Swaps between an info's normal and collapsed definition; a collapsed info with no collapsed
    /// definition is simply removed from the Grid.
    /// </summary>
    private void AddOrRemoveDefinition(TInfo info, bool isCollapsed)
    {
        var definitions = GetDefinitionsFromAssociatedObject();

        if (isCollapsed)
        {
            definitions.Remove(info.Definition);

            if (info.CollapsedDefinition != null && !definitions.Contains(info.CollapsedDefinition))
            {
                // The index is clamped to Count because earlier slots may be missing, for example
                // slot 2 goes in at position 1 when only one definition remains.
                definitions.Insert(Math.Min(info.Index, definitions.Count), info.CollapsedDefinition);
            }
        }
        else
        {
            if (info.CollapsedDefinition != null)
            {
                definitions.Remove(info.CollapsedDefinition);
            }

            if (!definitions.Contains(info.Definition))
            {
                definitions.Insert(Math.Min(info.Index, definitions.Count), info.Definition);
            }
        }
    }

    private void UpdateRowOrColumnAttachedProperty(TInfo info)
    {
        // Hidden controls are parked at index 0, and visible ones are clamped to the last
        // definition; for example, with pane 1 and the splitter removed, pane 2 (index 2) gets
        // min(2, 0) = 0.
        var index = info.Control.IsVisible ? Math.Min(info.Index, GetDefinitionsFromAssociatedObject().Count - 1) : 0;
        UpdateGridRowOrColumnAttachedProperty(info.Control, index);
    }

    protected SplitPaneContent GetSplitPane(ContentPresenter container)
    {
        return (SplitPaneContent)container.Content!;
    }

    protected abstract TInfo CreateInfo(Control control, TDefinition definition, TDefinition? collapsedDefinition, int index);

    protected abstract DefinitionList<TDefinition> GetDefinitionsFromAssociatedObject();

    protected abstract void UpdateGridRowOrColumnAttachedProperty(Control control, int index);

    protected abstract TDefinition? GetCollapsedDefinition(ContentPresenter container);
}
