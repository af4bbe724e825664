/*
 * Edits the type of the selected shapes and keeps the type picker, the shape list and undo history
 * consistent with that edit. A new value goes through SetValue, which updates the picker and may
 * take links out of the shared shape list when the old type was SimpleAction. Those links wait in
 * a stash until GetShapeChangeState hands them to the change state of a shape they touch. Undo
 * puts the links back into the shape list and Redo takes them out again, each after the base
 * behavior has run. UpdateShape rebuilds a button's configuration for its new type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Abstraction.Link;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.Tagging.ViewModels;

public class ShapeTypeConfigPropertyViewModel : ConfigPropertyViewModel<ShapeType?>
{
    /// <summary>
    /// The picker's options, first filled from TypesViewModel.Types. TryAddOrRemoveShell adds or
    /// removes the Shell option later.
    /// </summary>
    public ObservableCollection<TypesViewModel.TypeItem> AvailableTypes { get; private set; }
    private readonly IList<IShape> _allShapes;
    private readonly ITaggingShapeFactory _shapeFactory;
    /// <summary>
    /// Links taken out of the shape list by SetValue and not yet claimed by a change state.
    /// </summary>
    private readonly List<ILinkShape> _linksRemovedAfterTypeChange = new();
    /// <summary>
    /// Called with a button shape after its type and configuration have been replaced.
    /// </summary>
    private readonly Action<IShape> _updateShapeConfigByCanvas;

    public ShapeTypeConfigPropertyViewModel(
        IHistoryActionsRecorder historyActionsRecorder,
        IList<IShape> allShapes,
        IObservable<IEnumerable<IShape>> selectedShapesObservable,
        IObservable<ShapeType> newShapeTypeObservable,
        ITaggingShapeFactory shapeFactory,
        ISchedulerProvider schedulerProvider,
        Action<IShape> updateShapeConfigByCanvas,
        string description = null)
        : base(historyActionsRecorder, schedulerProvider, selectedShapesObservable, newShapeTypeObservable, null, null, null, description: description)
    {
        _allShapes = allShapes;
        _shapeFactory = shapeFactory;
        _updateShapeConfigByCanvas = updateShapeConfigByCanvas;
        AvailableTypes = new ObservableCollection<TypesViewModel.TypeItem>(TypesViewModel.Types);
    }

    protected override ShapeChangeState GetShapeChangeState(IShape shape, ShapeType? newValue)
    {
        // Each link leaves the stash once it is handed out. A link that touches two shapes goes
        // only to the change state built first.
        var linksToRemove = _linksRemovedAfterTypeChange.Where(k => k.FromShape == shape || k.ToShape == shape).Distinct()
            .ToList();
        linksToRemove.ForEach(k => _linksRemovedAfterTypeChange.Remove(k));
        // The old value is read through ValueSelector, so a ShellShape records Shell and a shape
        // that is not a button records null.
        return new ShapeTypeChangeState(shape, ValueSelector(shape), linksToRemove);
    }

    protected override void Undo(List<ShapeChangeState> selectedShapesOldState, ShapeType? newValue)
    {
        base.Undo(selectedShapesOldState, newValue);
        // Links that were held for any shape in the change come back: their ids are written back
        // into the shape configs, they resubscribe, and they rejoin the shape list.
        foreach (var removedLink in selectedShapesOldState.OfType<ShapeTypeChangeState>().SelectMany(k => k.RemovedLinks))
        {
            removedLink.LinkConfiguration().AddIdsToShapeConfigs();
            removedLink.Resubscribe();
            _allShapes.Add(removedLink);
        }
    }

    protected override void TryOverrideParameters()
    {
        ValueSelector = GetValue;
        UpdateShapeAction = UpdateShape;
        IsEditableSelector = CanEditMultipleShapes;
    }

    private bool CanEditMultipleShapes(IEnumerable<IShape> shapes, ShapeType newShapeType)
    {
        // Editing is allowed when at least one shape is a ButtonShape. A null sequence gives a
        // null count, and null > 0 is false.
        return shapes?.Count(shape => shape is ButtonShape) > 0;
    }

    private ShapeType? GetValue(IShape shape)
    {
        if (shape is ShellShape)
        {
            return ShapeType.Shell;
        }
        return (shape as ButtonShape)?.ShapeType;
    }

    /// <summary>
    /// A null value, shells and any shape that is not a ButtonShape are left as they are.
    /// </summary>
    private void UpdateShape(IShape shape, ShapeType? value)
    {
        if (value == null)
        {
            return;
        }
        if (shape is ShellShape)
        {
            return;
        }
        if (shape is not ButtonShape buttonShape)
        {
            return;
        }
        // The factory builds the new configuration from the button's old type and configuration.
        // The type is set before the configuration is applied, and the canvas callback runs last.
        var newConfiguration = _shapeFactory.CopyConfiguration(buttonShape.ShapeType, buttonShape.Configuration, value.Value) as IExtendedShapeConfiguration;
        buttonShape.ShapeType = value.Value;
        buttonShape.UpdateConfiguration(newConfiguration);
        _updateShapeConfigByCanvas(shape);
    }

    TypesViewModel.TypeItem _selectedType;

    public TypesViewModel.TypeItem SelectedType
    {
        get => _selectedType;
        set
        {
            // An unchanged item is ignored. A null item sets Value to null.
            if (value == _selectedType)
                return;
            _selectedType = value;
            Value = value?.Id;
            this.RaisePropertyChanged();
        }
    }

    protected override void Redo(List<ShapeChangeState> selectedShapesOldState, ShapeType? newValue)
    {
        base.Redo(selectedShapesOldState, newValue);
        // The links held in the change states come out of the shape list again.
        foreach (var removedLink in selectedShapesOldState.OfType<ShapeTypeChangeState>().SelectMany(k => k.RemovedLinks))
        {
            _allShapes.Remove(removedLink);
        }
    }

    private void TryAddOrRemoveShell(ShapeType? newValue)
    {
        // The Shell option is shown only while the value is Shell. Picking Shell adds it once, and
        // picking any other value removes it.
        if (newValue == ShapeType.Shell && !AvailableTypes.Any(t => t.Id == ShapeType.Shell))
        {
            AvailableTypes.Add(TypesViewModel.ShellType);
        }
        if (newValue != ShapeType.Shell && AvailableTypes.Any(t => t.Id == ShapeType.Shell))
        {
            AvailableTypes.Remove(TypesViewModel.ShellType);
        }
    }

    protected override bool SetValue(ShapeType? newValue)
    {
        var oldValue = Value;
        var result = base.SetValue(newValue);
        if (result)
        {
            // The backing field is set directly, because the SelectedType setter would assign
            // Value again.
            _selectedType = TypesViewModel.AllTypes.FirstOrDefault(t => t.Id == newValue);
            TryAddOrRemoveShell(newValue);
            this.RaisePropertyChanged(nameof(SelectedType));
        }

        //handle edge cases when changing from SimpleAction
        if (result && oldValue == ShapeType.SimpleAction && newValue != null)
        {
            // Every selected shape loses its Scraper links at either end and the Split links that
            // point to it. For example, a Split link from this shape to another one is kept. Each
            // removed link is stashed for the change state.
            var selectedShapes = _allShapes.Where(s => s.IsSelected).ToList();
            foreach (var selectedShape in selectedShapes)
            {
                var relatedLinks = _allShapes.OfType<ILinkShape>()
                    .Where(k =>
                        (k.LinkConfiguration().LinkType == LinkType.Scraper && (k.FromShape == selectedShape || k.ToShape == selectedShape)) ||
                        (k.LinkConfiguration().LinkType == LinkType.Split && k.ToShape == selectedShape))
                    .ToList();
                foreach (var link in relatedLinks)
                {
                    _allShapes.Remove(link);
                    _linksRemovedAfterTypeChange.Add(link);
                }
            }
        }
        return result;
    }

    private class ShapeTypeChangeState : ShapeChangeState
    {
        public List<ILinkShape> RemovedLinks { get; }

        public ShapeTypeChangeState(IShape shape, ShapeType? oldValue, List<ILinkShape> removedLinks) : base(shape, oldValue)
        {
            RemovedLinks = removedLinks;
        }
    }
}
