/*
 * Provides a grid column, generic over its filter view model type, whose header is a
 * GridHeaderDecorator that shows the header content, extra style classes, an indicator and the
 * filter popup. Filtering starts from FilterCommand or GetOrCreateFilter. Both lazily create a
 * single PropertyFilterViewModel through the column's own FilterViewModelCollection or the grid
 * view's, then keep IsFiltered in step with that filter. DoFilter opens a popup whose IsOpen is
 * bound two-way to the filter's IsOpen. Cells use CellTemplateOverride or
 * CellEditingTemplateOverride when set, otherwise the base element or an AutoSuggestTextBox for
 * editing.
 */
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Primitives.PopupPositioning;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Media;
using Avalonia.Threading;
using Serilog;
using Pelberia.Client;
using Pelberia.Controls;
using DataGrid = Avalonia.Controls.DataGrid;
using DataGridCell = Avalonia.Controls.DataGridCell;
using DataGridColumn = Avalonia.Controls.DataGridColumn;
using Pelberia.Controls.ViewModels;
using Pelberia.Themes.Avalonia.Extensions;
using ReactiveUI;
using System;
using System.Linq;
using System.Windows.Input;

namespace Pelberia.Themes.Avalonia.Controls;

/// <summary>
/// Data grid column that basically holds a single property from a data row.
/// </summary>
public class GridViewDataColumn<TFilter> : GridViewDataColumnBase, IGridViewDataColumnFilterable
    where TFilter : PropertyFilterViewModel
{
    /// <summary>
    /// Defaults to true, and FilterCommand can execute only while this stays true.
    /// </summary>
    public static readonly StyledProperty<bool> IsFilterableProperty =
        AvaloniaProperty.Register<GridViewDataColumn, bool>(nameof(IsFilterable), defaultValue: true);

    /// <summary>
    /// SetupFilter keeps this in step with the attached filter: it is true while that filter's
    /// Filter value is non-null.
    /// </summary>
    public static readonly StyledProperty<bool> IsFilteredProperty =
        AvaloniaProperty.Register<GridViewDataColumn, bool>(nameof(IsFiltered));

    public static readonly StyledProperty<PropertyFilterViewModel?> FilterProperty =
        AvaloniaProperty.Register<GridViewDataColumn<TFilter>, PropertyFilterViewModel?>(nameof(Filter));

    public static readonly StyledProperty<FilterViewModelCollection?> FiltersProperty =
        AvaloniaProperty.Register<GridViewDataColumn<TFilter>, FilterViewModelCollection?>(nameof(Filters));

    public bool IsFilterable
    {
        get => GetValue(IsFilterableProperty);
        set => SetValue(IsFilterableProperty, value);
    }

    public bool IsFiltered
    {
        get => GetValue(IsFilteredProperty);
        set => SetValue(IsFilteredProperty, value);
    }

    public ICommand FilterCommand { get; }

    /// <summary>
    /// The setter is private, and CreateFilterViewModel assigns it at most once, so the same view
    /// model backs every popup this column opens.
    /// </summary>
    public PropertyFilterViewModel? Filter
    {
        get => GetValue(FilterProperty);
        private set => SetValue(FilterProperty, value);
    }

    /// <summary>
    /// If set this provider takes precedence over the suggested values provider set on the grid view
    /// </summary>
    public IFilterSuggestedValuesProvider? FilterSuggestedValuesProvider { get; set; }

    public string? DisplayInFilterValue { get; set; }

    /// <summary>
    /// When this is null, GetFilters falls back to the grid view's collection.
    /// </summary>
    public FilterViewModelCollection? Filters
    {
        get => GetValue(FiltersProperty);
        set => SetValue(FiltersProperty, value);
    }

    public GridViewDataColumn()
    {
        // create a header decorator and set it as the header cell for the column
        _headerDecorator = new GridHeaderDecorator(this)
        {
            DataContext = this,
        };

        _headerDecorator.SetPrivatePropertyValue("OwningColumn", this);
        // These bindings keep the decorator's content and alignment following the column's Header
        // and HeaderContentAlignment when they change later.
        _headerDecorator.Bind(ContentControl.ContentProperty, this.GetObservable(DataGridColumn.HeaderProperty));
        _headerDecorator.Bind(ContentControl.HorizontalContentAlignmentProperty, this.GetObservable(HeaderContentAlignmentProperty));

        this.SetPrivateFieldValue("_headerCell", _headerDecorator);
        // ReactiveUI feeds the IsFilterable observable into CanExecute, so the command is disabled
        // whenever filtering is turned off.
        FilterCommand = ReactiveCommand.Create(DoFilter, this.WhenAnyValue(v => v.IsFilterable));
    }

    /// <summary>
    /// Set this to show an indicator on the grid header cell.
    /// </summary>
    public object? GridHeaderIndicatorContent
    {
        // Nothing is stored on the column; both accessors forward to the header decorator.
        get => _headerDecorator.GridHeaderIndicatorContent;
        set => _headerDecorator.GridHeaderIndicatorContent = value;
    }

    public override void AddHeaderStyleClass(string styleClass)
    {
        // Null or empty class names are ignored rather than added to the decorator's Classes.
        if (string.IsNullOrEmpty(styleClass))
            return;
        _headerDecorator.Classes.Add(styleClass);
    }

    #region Filtering

    private FilterViewModelCollection? GetFilters() => Filters ?? GridView.Filters;

    private IDisposable? _filterChangeSubscription;
    private GridHeaderDecorator _headerDecorator;

    /// <summary>
    /// IsFiltered is updated from two sources, the Applied event and changes to the filter's Filter
    /// property. The returned disposable detaches both.
    /// </summary>
    private IDisposable SetupFilter(PropertyFilterViewModel filter)
    {
        void UpdateIsFiltered() => IsFiltered = filter.Filter is not null;

        EventHandler appliedHandler = (_, _) => UpdateIsFiltered();
        filter.Applied += appliedHandler!;

        var subscription = filter.WhenAnyValue(f => f.Filter)
            .Subscribe(_ => UpdateIsFiltered());

        // Sets IsFiltered straight away, so a filter that already has a value marks the column as
        // filtered before any event fires.
        UpdateIsFiltered();

        return System.Reactive.Disposables.Disposable.Create(() =>
        {
            filter.Applied -= appliedHandler;
            subscription.Dispose();
        });
    }

    /// <summary>
    /// Creates a filter viewmodel for the column only if there is an IFilterOptionsProvider
    /// </summary>
    private void CreateFilterViewModel()
    {
        // If a filter already exists, the method returns, so repeated calls from the command and
        // from GetOrCreateFilter reuse one view model.
        if (Filter is not null)
            return;

        var filterOptionsProvider = GridView.FilterOptions;
        // When the grid view has no FilterOptions, Filter stays null, DoFilter returns without a
        // popup and GetOrCreateFilter returns null.
        if (filterOptionsProvider is not null)
        {
            // With no DisplayInFilterColumnPath, the filter uses the generic TFilter type.
            // Otherwise a custom-display filter is built from both the sort or binding member path
            // and the display path.
            if (string.IsNullOrEmpty(DisplayInFilterColumnPath))
            {
                Filter = GetFilters()!.AddOrGetProperty<TFilter>(this.GetSortMemberPathOrBindingMemberPath(), filterOptionsProvider);
            }
            else
            {
                Filter = GetFilters()!.AddOrGetPropertyForCustomDisplaySimplePropertyFilterViewModel(this.GetSortMemberPathOrBindingMemberPath(), this.GetDisplayInFilterBindingMemberPath(), filterOptionsProvider);
            }
            // The column's provider is copied on even when it is null.
            Filter.FilterSuggestedValuesProvider = FilterSuggestedValuesProvider;
            _filterChangeSubscription = SetupFilter(Filter);
        }
    }

    /// <summary>
    /// Also refreshes ColumnHeaderName from Header on every call, so a renamed header reaches the
    /// existing filter.
    /// </summary>
    public PropertyFilterViewModel? GetOrCreateFilter()
    {
        CreateFilterViewModel();
        if (Filter is not null)
        {
            Filter.ColumnHeaderName = Header?.ToString();
        }
        return Filter;
    }

    private void DoFilter()
    {
        if (_headerDecorator is null)
            return;

        CreateFilterViewModel();
        if (Filter is null)
            return;
        FilterControl FilterControlInstance = new() { DataContext = Filter };

        var headerCell = _headerDecorator;

        // A new popup and FilterControl are built on every invocation, with the filter as their
        // DataContext.
        var popup = new Popup
        {
            PlacementAnchor = PopupAnchor.Bottom,
            Child = FilterControlInstance,
            IsLightDismissEnabled = true,
            DataContext = Filter,
            WindowManagerAddShadowHint = true,
        };
        // The two-way binding to the filter's IsOpen lets the view model close the popup, and lets
        // a light dismiss write false back.
        popup.Bind(Popup.IsOpenProperty, new global::Avalonia.Data.Binding(nameof(PropertyFilterViewModel.IsOpen), global::Avalonia.Data.BindingMode.TwoWay));

        // Runs once per popup, because it unsubscribes itself. It releases the decorator's
        // reference so the closed popup is not kept.
        void CleanUpPopupReferences(object? s, EventArgs e)
        {
            var p = (s as Popup)!;
            p.Closed -= CleanUpPopupReferences;
            // The binding is cleared before IsOpen is reset, so resetting the filter's IsOpen no
            // longer reaches this closed popup.
            p.ClearValue(Popup.IsOpenProperty);
            _headerDecorator.FilterPopup = null;
            Filter!.IsOpen = false;
        }

        popup.Closed += CleanUpPopupReferences;
        _headerDecorator.FilterPopup = popup;
        popup.Open();

        //This is needed in order to force open the popup
        Filter!.ColumnHeaderName = Header?.ToString();
        Filter.IsOpen = true;
    }

    #endregion

    // Templates

    #region Override generation

    private Control Generate(object dataItem, DataTemplate template)
    {
        Control element = template.Build(dataItem)!;
        // BindingTarget belongs to the whole column, so the type built by the most recent Generate
        // call decides it. For example, a TextBlock template binds the Text property, and any
        // other control receives the value as its DataContext.
        if (element is TextBox || element is TextBlock)
        {
            BindingTarget = TextBox.TextProperty;
        }
        else
        {
            BindingTarget = StyledElement.DataContextProperty;
        }
        return element;
    }

    protected override Control? GenerateElement(DataGridCell cell, object dataItem)
    {
        if (CellTemplateOverride == null) return base.GenerateElement(cell, dataItem);
        else return Generate(dataItem, CellTemplateOverride);
    }

    protected override Control? GenerateEditingElementDirect(DataGridCell cell, object dataItem)
    {
        // Without an override, editing uses an AutoSuggestTextBox, which the base class's
        // PrepareCellForEdit later fills with suggestions.
        if (CellEditingTemplateOverride == null) return new AutoSuggestTextBox();
        else return Generate(dataItem, CellEditingTemplateOverride);
    }

    #endregion
}
