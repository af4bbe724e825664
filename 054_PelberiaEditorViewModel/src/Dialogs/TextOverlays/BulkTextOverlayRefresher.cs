/*
 * Keeps the bulk text overlays of one playlist row in step with that row's cell values.
 * FetchForContent binds a row, obtains its reference-counted overlay provider from the service,
 * turns on overlays whose text qualifies, builds their shapes and stacks them. When change
 * processing is on, row property changes, visibility toggles and the column-header display option
 * rewrite the overlay texts and add or remove shapes through the shape handler. SaveOverlays
 * writes shape bounds back to the overlay data and saves, and ResetFormatting restores default
 * placement and restacks. Clear and Dispose unbind the row, which releases the provider.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Shapes;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Services.Sports;
using Pelberia.Editor.Model;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.Services;

namespace Pelberia.Editor.ViewModel.Dialogs.TextOverlays;

public class BulkTextOverlayRefresher : ReactiveObject, IDisposable
{
    private const bool HideForSlides = true;

    private readonly IBulkTextOverlayService _bulkTextOverlayService;

    private readonly IOptionsProvider _optionsProvider;

    /// <summary>
    /// Groups every registered column and configuration pair by the column's DataPath.
    /// ContentPropertyChanged looks entries up by the row's raised property name, so a DataPath
    /// only gets live updates when it equals that name. One path can hold several configurations.
    /// </summary>
    private readonly Dictionary<string, List<(BasePlaylistViewColumn Column, BulkTextOverlayShapeConfiguration Configuration)>>
        _namesLookup = [];

    private readonly BulkTextOverlayStackingStrategy _bulkTextOverlayStackingStrategy = new();

    private readonly IBulkTextOverlayShapeHandler _bulkTextOverlayShapeHandler;

    private readonly IDependencyInjectionContainer _container;

    /// <summary>
    /// When false, no option, row or visibility subscriptions are made, so FetchForContent builds a
    /// one-off set of shapes that later changes do not touch.
    /// </summary>
    private readonly bool _processChanges;

    private CustomerClipRowBaseViewModel? _content;
    private EditBulkTextOverlaysProvider? _bulkTextOverlayProvider;

    private readonly CompositeDisposable _lifetimeDisposables = [];
    /// <summary>
    /// Holds the visibility subscriptions for the currently bound row. Clear disposes it and
    /// FetchForContent creates a fresh one.
    /// </summary>
    private CompositeDisposable? _contentDisposables;

    private bool _disposed;

    public BulkTextOverlayRefresher(
        IBulkTextOverlayService bulkTextOverlayService,
        IOptionsProvider optionsProvider,
        IBulkTextOverlayShapeHandler bulkTextOverlayShapeHandler,
        bool processChanges,
        IDependencyInjectionContainer? container = null)
    {
        _bulkTextOverlayService =
            bulkTextOverlayService ?? throw new ArgumentNullException(nameof(bulkTextOverlayService));

        _optionsProvider =
            optionsProvider ?? throw new ArgumentNullException(nameof(optionsProvider));

        _bulkTextOverlayShapeHandler =
            bulkTextOverlayShapeHandler ?? throw new ArgumentNullException(nameof(bulkTextOverlayShapeHandler));

        _container = container ?? DependencyResolver.Container;

        _processChanges = processChanges;

        if (_processChanges)
        {
            // WhenAnyValue also emits the current value on subscribe, so UpdateAllTexts runs once
            // here while the lookup is still empty and then again on every later change of the
            // header option.
            this.WhenAnyValue(x => x._optionsProvider.Current.GeneralOptions.TextOverlayDisplayColumnHeader)
                .Subscribe(_ => UpdateAllTexts())
                .DisposeWith(_lifetimeDisposables);
        }
    }

    /// <summary>
    /// Swaps the bound row in a fixed order: unhook and release for the old row, then assign, then
    /// hook and acquire for the new one. A provider is acquired only when the new row has an
    /// EditId.
    /// </summary>
    private CustomerClipRowBaseViewModel? Content
    {
        get => _content;
        set
        {
            if (_content == value)
            {
                return;
            }

            if (_content != null)
            {
                if (_processChanges)
                {
                    _content.PropertyChanged -= ContentPropertyChanged;
                }

                if (_bulkTextOverlayProvider != null)
                {
                    // Uses the old row's EditId, so this must run before _content is replaced. It
                    // balances the counter raised by GetProviderAndIncrementCounter.
                    _bulkTextOverlayService.TryReleaseProvider(_content.EditId);
                    _bulkTextOverlayProvider = null;
                }
            }

            _content = value;

            if (_content != null)
            {
                if (_processChanges)
                {
                    _content.PropertyChanged += ContentPropertyChanged;
                }

                if (_content.EditId != null)
                {
                    _bulkTextOverlayProvider = _bulkTextOverlayService.GetProviderAndIncrementCounter(_content.EditId);
                }
            }
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (_disposed)
        {
            return;
        }

        if (disposing)
        {
            // Setting Content to null unhooks PropertyChanged and releases the provider before the
            // subscriptions are disposed.
            Content = null;
            _contentDisposables?.Dispose();
            _lifetimeDisposables?.Dispose();
        }

        _disposed = true;
    }

    /// <summary>
    /// Returns the shapes to show for a row and whether stacking moved any of them. A null row, a
    /// slide or a row without an EditId yields an empty result, and because Clear runs first, any
    /// previously bound row is unbound in every case.
    /// </summary>
    public (bool StackingChanged, IEnumerable<IShape> StackedShapes) FetchForContent(
        CustomerClipRowBaseViewModel? content,
        ICollection<IShape> allShapesCollection)
    {
        Clear();
        if (content == null || content.IsSlide || content.EditId == null)
        {
            return (false, Enumerable.Empty<IShape>());
        }

        Content = content;

        // Throws when the service holds no provider for this EditId, since GetItems depends on it.
        ThrowIfBulkTextOverlayProviderIsNull();

        var all = GetItems();
        var newShapes = new List<BulkTextOverlayShape>();

        // first set visibility
        foreach (var item in all)
        {
            // This first pass only switches overlays on, never off. It runs before the visibility
            // subscriptions exist, so these switches do not go through the add-shape path.
            var (_, configuration, column) = item;

            if (configuration.ShouldBeVisible(GetTextForColumn(column)))
            {
                configuration.IsVisible = true;
            }
        }

        // we need to new() CompositeDisposable because _contentDisposables is disposed in Clear()
        _contentDisposables = [];

        foreach (var item in all)
        {
            var (data, configuration, column) = item;

            if (_processChanges)
            {
                // Skip(1) drops the value WhenAnyValue replays on subscribe, so only later toggles
                // add or remove a shape.
                configuration
                    .WhenAnyValue(x => x.IsVisible)
                    .Skip(1)
                    .Subscribe(
                        isVisible =>
                        {
                            if (isVisible)
                            {
                                // do not add if already present
                                if (allShapesCollection.SingleOrDefault(x => x.Id == Guid.Parse(data.Id)) != null)
                                {
                                    return;
                                }

                                UpdateTextValue(column, configuration);

                                var shape = _bulkTextOverlayShapeHandler.CreateBulkTextOverlayShape(data);

                                // A shape shown later is stacked against all bulk shapes already
                                // in the collection rather than against the initial list.
                                StackAndAutoSizeItem(
                                    shape,
                                    allShapesCollection.OfType<BulkTextOverlayShape>(),
                                    _bulkTextOverlayShapeHandler.CanvasMaxPoint);

                                _bulkTextOverlayShapeHandler.AddShape(shape);
                            }
                            else
                            {
                                _bulkTextOverlayShapeHandler.RemoveShapeBy(Guid.Parse(data.Id));

                                // A cleared placement order sorts the overlay last in GetItems,
                                // because null is read as int.MaxValue. IsStacked is cleared only
                                // when the user has not moved the shape.
                                configuration.BulkTextOverlayPlacementOrder = null;

                                if (!configuration.IsMovedByUser)
                                {
                                    configuration.IsStacked = false;
                                }
                            }
                        })
                    .DisposeWith(_contentDisposables);
            }

            // Hidden overlays are registered too, so a later row change can update their text and
            // make them visible.
            RegisterToLookup(column, configuration);

            if (configuration.IsVisible)
            {
                UpdateTextValue(column, configuration);

                var shape = _bulkTextOverlayShapeHandler.CreateBulkTextOverlayShape(data);

                newShapes.Add(shape);
            }
        }

        var stackingChanged = false;

        var stackedShapes = new List<BulkTextOverlayShape>();

        // Each shape is stacked against those already placed, in GetItems order. With three
        // shapes, the first is stacked against an empty list, the second against the first, and
        // the third against both. The result is true if any step reported a change.
        foreach (var item in newShapes)
        {
            stackingChanged |= StackAndAutoSizeItem(item, stackedShapes, _bulkTextOverlayShapeHandler.CanvasMaxPoint);
            stackedShapes.Add(item);
        }

        return (stackingChanged, stackedShapes);
    }

    public void Clear()
    {
        _contentDisposables?.Dispose();
        _contentDisposables = null;
        _namesLookup.Clear();
        Content = null;
    }

    private IReadOnlyList<(KnownTextOverlayData Data, BulkTextOverlayShapeConfiguration Configuration, BasePlaylistViewColumn Column)> GetItems()
    {
        // Takes a snapshot of the provider's overlays, keeps only bulk configurations whose
        // ColumnId resolves to a column, and sorts by the configuration's placement order, then by
        // the column's, with nulls last. For example, configuration orders 2, null and 1 come out
        // as 1, 2, null.
        return _bulkTextOverlayProvider!.OverlayModel.TextOverlays
            .Select(d => d.Data)
            .ToList()
            .Where(data => data.ShapeConfiguration is BulkTextOverlayShapeConfiguration)
            .Select(data => (Data: data, Configuration: (BulkTextOverlayShapeConfiguration)data.ShapeConfiguration!))
            .Select(a => (
                Data: a.Data,
                Configuration:
                a.Configuration,
                Column: _bulkTextOverlayProvider.GetColumn(a.Configuration.ColumnId)))
            .Where(a => a.Column != null)
            .OrderBy(a => a.Configuration.BulkTextOverlayPlacementOrder ?? int.MaxValue)
            .ThenBy(a => a.Column!.BulkTextOverlayPlacementOrder ?? int.MaxValue)
            .Select(a => (a.Data, a.Configuration, a.Column!))
            .ToList();
    }

    private void RegisterToLookup(BasePlaylistViewColumn column, BulkTextOverlayShapeConfiguration configuration)
    {
        if (!_namesLookup.ContainsKey(column.DataPath))
        {
            _namesLookup[column.DataPath] = [];
        }

        _namesLookup[column.DataPath].Add((column, configuration));
    }

    /// <summary>
    /// Re-evaluates every registered overlay. As in FetchForContent, visibility is only ever raised
    /// here, and the canvas is invalidated once if anything changed.
    /// </summary>
    private void UpdateAllTexts()
    {
        var hasAnyChanged = false;

        foreach (var item in _namesLookup.Values)
        {
            foreach (var (column, configuration) in item)
            {
                if (UpdateTextValue(column, configuration))
                {
                    if (configuration.ShouldBeVisible(configuration.Text))
                    {
                        configuration.IsVisible = true;
                    }

                    hasAnyChanged = true;
                }
            }
        }

        if (hasAnyChanged)
        {
            _bulkTextOverlayShapeHandler.Invalidate();
        }
    }

    /// <summary>
    /// Reacts only to properties whose name matches a registered DataPath. An unnamed change, which
    /// signals that all properties changed, is ignored.
    /// </summary>
    private void ContentPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == null || !_namesLookup.ContainsKey(e.PropertyName))
        {
            return;
        }

        var hasAnyChanged = false;

        foreach (var (column, configuration) in _namesLookup[e.PropertyName])
        {
            if (UpdateTextValue(column, configuration))
            {
                if (configuration.ShouldBeVisible(configuration.Text))
                {
                    configuration.IsVisible = true;
                }

                hasAnyChanged = true;
            }
        }

        if (hasAnyChanged)
        {
            _bulkTextOverlayShapeHandler.Invalidate();
        }
    }

    private string GetTextForColumn(BasePlaylistViewColumn column)
    {
        if (column == null)
        {
            return string.Empty;
        }

        // With no row bound, or a null converted value, the cell text is empty and only the header
        // prefix can remain after formatting.
        var value = Content != null
            ? PlaylistViewColumnHelper.GetConvertedValue(column, Content, true, _container)
            : null;

        var cellText = value?.ToString() ?? string.Empty;

        var prefix = TextOverlayShapeController
            .GetBulkTextOverlayDisplayHeaderPrefix(column, _optionsProvider.Current.GeneralOptions.TextOverlayDisplayColumnHeader);

        return TextOverlayShapeController.FormatBulkTextOverlayDisplayText(cellText, prefix);
    }

    /// <summary>
    /// Returns true when the edit flag, header prefix, text or alignment changed. The flag and
    /// prefix are always assigned, while text and alignment are written only when they differ.
    /// </summary>
    private bool UpdateTextValue(BasePlaylistViewColumn column, BulkTextOverlayShapeConfiguration configuration)
    {
        var canDirectEdit = TextOverlayShapeController.CanDirectEditBulkTextOverlay(column);
        var directEditChanged = configuration.DirectTextEditEnabled != canDirectEdit;
        configuration.DirectTextEditEnabled = canDirectEdit;

        var displayTextHeaderPrefix = TextOverlayShapeController
            .GetBulkTextOverlayDisplayHeaderPrefix(column, _optionsProvider.Current.GeneralOptions.TextOverlayDisplayColumnHeader);

        var displayHeaderPrefixChanged = configuration.DisplayTextHeaderPrefix != displayTextHeaderPrefix;
        configuration.DisplayTextHeaderPrefix = displayTextHeaderPrefix;

        var currentShape = _bulkTextOverlayShapeHandler.FindBulkTextOverlayShapeByColumnId(configuration.ColumnId);

        // this should not be called since we block update from column in ColumnHeaderContextMenu
        // but just to be sure
        if (currentShape is TextBoxEditableShape { IsTextBoxMode: true })
        {
            return directEditChanged || displayHeaderPrefixChanged;
        }

        var text = GetTextForColumn(column);

        var textChanged = configuration.Text != text;

        var newHorizontalAlignment = GetHorizontalAlignmentByOptions();

        // Stacked shapes keep their alignment, so only unstacked ones follow the default screen
        // location option.
        var horizontalAlignmentChanged =
            !configuration.IsStacked && configuration.HorizontalAlignment != newHorizontalAlignment;

        if (!textChanged && !horizontalAlignmentChanged && !directEditChanged && !displayHeaderPrefixChanged)
        {
            return false;
        }

        if (textChanged)
        {
            configuration.Text = text;
        }

        if (horizontalAlignmentChanged)
        {
            configuration.HorizontalAlignment = newHorizontalAlignment;
        }

        return true;
    }

    /// <summary>
    /// Passes the default top and left screen location options to the stacking strategy and returns
    /// whether it changed the shape's placement.
    /// </summary>
    private bool StackAndAutoSizeItem(
        BulkTextOverlayShape shape,
        IEnumerable<BulkTextOverlayShape> stackedShapes,
        SkiaSharp.SKSize canvasMaxPoint)
    {
        return _bulkTextOverlayStackingStrategy.StackItem(
            shape,
            stackedShapes,
            _optionsProvider.Current.GeneralOptions.TextOverlayDefaultScreenLocationTop,
            _optionsProvider.Current.GeneralOptions.TextOverlayDefaultScreenLocationLeft,
            canvasMaxPoint);
    }

    /// <summary>
    /// Does nothing when no row is bound or the row is a slide. Otherwise bounds are copied into
    /// the overlay data before the provider saves.
    /// </summary>
    public void SaveOverlays(IEnumerable<BulkTextOverlayShape> shapes)
    {
        if (Content == null || Content.IsSlide)
        {
            return;
        }

        ThrowIfBulkTextOverlayProviderIsNull();

        UpdateBoundsFromShapes(shapes.ToList());

        _bulkTextOverlayProvider!.SetOverlaysToEditAndSave();
    }

    /// <summary>
    /// Matches shapes to overlays by comparing each shape Id's string form with the stored Id.
    /// Overlays without a matching shape keep their bounds, and an empty list leaves everything
    /// unchanged.
    /// </summary>
    private void UpdateBoundsFromShapes(IReadOnlyCollection<BulkTextOverlayShape> shapes)
    {
        if (!shapes.Any())
        {
            return;
        }

        foreach (var textOverlay in _bulkTextOverlayProvider!.OverlayModel!.TextOverlays)
        {
            var shape = shapes.SingleOrDefault(x => x.Id.ToString() == textOverlay.Data.Id);

            if (shape == null)
            {
                continue;
            }

            textOverlay.Data.Bounds = shape.Bounds;
        }
    }

    /// <summary>
    /// Requires a bound row, because the provider is dereferenced without a check. Configurations
    /// are reset first, and the reset shapes are then restacked in GetItems order.
    /// </summary>
    public void ResetFormatting(
        IReadOnlyCollection<BulkTextOverlayShape> shapesToReset,
        IEnumerable<BulkTextOverlayShape> allShapes,
        SkiaSharp.SKSize canvasMaxPoint)
    {
        shapesToReset.ForEach(x =>
        {
            _bulkTextOverlayProvider!.ResetConfiguration((BulkTextOverlayShapeConfiguration)x.Configuration);
        });

        // Shapes that are not reset form the fixed base that each reset shape is stacked against.
        // Each reset shape joins that base afterwards, so later ones stack beneath it.
        var updatedShapes = allShapes.Except(shapesToReset).ToList();

        foreach (var (data, configuration, column) in GetItems())
        {
            var shape = shapesToReset.SingleOrDefault(x => x.Id == Guid.Parse(data.Id));

            if (shape == null)
            {
                continue;
            }

            shape.Configuration.HorizontalAlignment = GetHorizontalAlignmentByOptions();
            shape.Configuration.IsStacked = false;

            shape.ResetToDefaultSizeAndPosition();

            // Copies the default bounds into the overlay data so a later save keeps them even if
            // the shape is not passed to SaveOverlays.
            data.Bounds = shape.Bounds;

            UpdateTextValue(column, configuration);

            StackAndAutoSizeItem(shape, updatedShapes, canvasMaxPoint);
            updatedShapes.Add(shape);
        }

        _bulkTextOverlayShapeHandler.Invalidate();
    }

    /// <summary>
    /// Left when the default screen location is left, otherwise Right. There is no centred case.
    /// </summary>
    private SkiaSharp.SKTextAlign GetHorizontalAlignmentByOptions()
    {
        return _optionsProvider.Current.GeneralOptions.TextOverlayDefaultScreenLocationLeft
            ? SkiaSharp.SKTextAlign.Left
            : SkiaSharp.SKTextAlign.Right;
    }

    /// <summary>
    /// Guards the methods that read the provider. It is null whenever no row with an EditId is
    /// bound.
    /// </summary>
    private void ThrowIfBulkTextOverlayProviderIsNull()
    {
        if (_bulkTextOverlayProvider == null)
        {
            throw new InvalidOperationException(
                $"BulkTextOverlayProvider is not available for edit id='{_content?.Id}'. Prior to call BulkTextOverlayService.GetProviderAndIncrementCounter() should be created by calling BulkTextOverlayService.GetOrCreateProviderAndIncrementCounter()");
        }
    }
}
