/*
 * Groups the view models for editable configuration properties of the selected shapes, and derives
 * one editable flag for the whole group. CreatePropertyViewModel passes the shared selection
 * stream, new-shape-type stream, history recorder and scheduler into each ConfigPropertyViewModel,
 * adds it to Properties and wires it up through InitProperty. InitProperty merges every property's
 * IsEditable changes into one stream and rebuilds the group's IsEditable from it. AllShapesMatch
 * lets subclasses decide whether a selection can be edited by checking the shape type,
 * configuration type, default state and count. Disposing the group disposes the properties and
 * subscriptions registered through InitProperty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using ReactiveUI;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;

public abstract class BasePropertyGroupViewModel : ReactiveObject, IDisposable
{
    private readonly ISchedulerProvider _schedulerProvider;
    /// <summary>
    /// Null until the first InitProperty call, so IsEditable reports true for a group with no
    /// properties.
    /// </summary>
    private ObservableAsPropertyHelper<bool>? _isEditablePropertyHelper;
    private readonly IObservable<IEnumerable<IShape>> _selectedShapesObservable;
    private readonly IObservable<ShapeType> _newShapeTypeObservable;
    /// <summary>
    /// Grows by one merged IsEditable stream for each property passed to InitProperty.
    /// </summary>
    private IObservable<Unit> _isAnyPropertyEditableChangedObservable;
    private readonly IHistoryActionsRecorder _historyActionsRecorder;

    protected CompositeDisposable Disposables { get; } = new();

    public ICollection<BaseConfigPropertyViewModel> Properties { get; } = new List<BaseConfigPropertyViewModel>();

    public bool IsEditable => _isEditablePropertyHelper?.Value ?? true;

    public bool IsFlushable => Properties.Any(p => p.IsFlushable);

    public virtual bool CanEditDefaultShape => true;

    public virtual bool CanEditMultipleShapes => true;

    /// <summary>
    /// Null places no limit on the new shape type when a default shape is selected.
    /// </summary>
    protected virtual IEnumerable<ShapeType>? ValidNewShapeTypes => null;

    protected BasePropertyGroupViewModel(IObservable<IEnumerable<IShape>> selectedShapesObservable,
        IObservable<ShapeType> newShapeTypeObservable, IHistoryActionsRecorder historyActionsRecorder, ISchedulerProvider schedulerProvider)
    {
        // A null selection stream throws ArgumentNullException here, at construction.
        _selectedShapesObservable = (selectedShapesObservable
           ?? throw new ArgumentNullException(nameof(selectedShapesObservable))).Select(shapes => shapes);
        _newShapeTypeObservable = newShapeTypeObservable;
        _isAnyPropertyEditableChangedObservable = new Subject<Unit>();
        _historyActionsRecorder = historyActionsRecorder;
        _schedulerProvider = schedulerProvider;
    }

    public event EventHandler? PropertySet;

    protected virtual void OnPropertySet() => PropertySet?.Invoke(this, EventArgs.Empty);

    protected abstract bool CanEditMultipleShapesProperties(IEnumerable<IShape> shapes, ShapeType newShapeType);

    /// <summary>
    /// <paramref name="propertyName"/> names the property (its description when none is given);
    /// with <paramref name="shouldRefresh"/> the value is also read again whenever the shapes'
    /// configuration property of that name changes.
    /// </summary>
    protected ConfigPropertyViewModel<TProp> CreatePropertyViewModel<TProp>(Func<IEnumerable<IShape>, ShapeType, bool> canEdit,
        Func<IShape, TProp?> getValueFromShape, Action<IShape, TProp?> setValueInShape, IEqualityComparer<TProp>? valueComparer = null,
        IDataValidator<TProp?>? dataValidator = null, TProp? defaultValue = default, string? configPropertyChangedName = null,
        string? shapePropertyChangedName = null, bool isFlushable = true, string? description = null, string? historyBatchId = null,
        bool shouldRefresh = false, string? propertyName = null)
    {
        description ??= propertyName;
        if (shouldRefresh)
            configPropertyChangedName ??= propertyName;
        var propertyViewModel = new ConfigPropertyViewModel<TProp>(_historyActionsRecorder, _schedulerProvider, _selectedShapesObservable,
            _newShapeTypeObservable, canEdit, getValueFromShape, setValueInShape, valueComparer, dataValidator, defaultValue,
            configPropertyChangedName, shapePropertyChangedName, isFlushable, description, historyBatchId);
        // The property is added before InitProperty so that the editable selector there already
        // counts it.
        Properties.Add(propertyViewModel);
        InitProperty(propertyViewModel);
        return propertyViewModel;
    }

    protected void InitProperty<TProp>(ConfigPropertyViewModel<TProp> property)
    {
        Disposables.Add(property);

        // Every new value set on any property raises PropertySet for the group.
        property.NewValueSetObservable.Subscribe(prop => OnPropertySet())
            .DisposeWith(Disposables);
        _isAnyPropertyEditableChangedObservable = _isAnyPropertyEditableChangedObservable.Merge(
            property.WhenAnyValue(x => x.IsEditable)
                .Select(val => new Unit()));

        // The selector reads the current Properties rather than the emitted value, so with
        // properties whose IsEditable values are false and true, the group is editable. Each
        // InitProperty call builds a new helper over the larger merged stream and replaces the
        // field.
        _isEditablePropertyHelper = _isAnyPropertyEditableChangedObservable
          .Select(_ => !Properties.Any() ||
                        Properties.Any(p => p.IsEditable))
          .ObserveOnUI()
          .ToProperty(this, x => x.IsEditable, scheduler: RxApp.MainThreadScheduler)
          .DisposeWith(Disposables);
    }

    public abstract void Flush(IShape toShape, IEnumerable<IShape> fromShapes);

    public abstract void FlushIfEditable(IShape shape, IEnumerable<IShape> fromShapes);

    public abstract bool IsDirtyTo(IShape thisShape, IEnumerable<IShape> otherShapes);

    public virtual void Dispose() => Disposables.Dispose();

    /// <summary>
    /// Null arguments fall back to the class settings, so onlyNonDefault becomes
    /// !CanEditDefaultShape, onlyIfSingle becomes !CanEditMultipleShapes and the valid types become
    /// ValidNewShapeTypes.
    /// </summary>
    protected bool AllShapesMatch<TShape, TConfiguration>(IEnumerable<IShape>? shapes, ShapeType newShapeType,
        Func<TShape, TConfiguration, bool>? predicate, bool? onlyNonDefault = null, bool? onlyIfSingle = null,
        IEnumerable<ShapeType>? validNewShapeTypes = null) =>
        AllShapesMatchInternal(shapes, newShapeType, predicate, onlyNonDefault ?? !CanEditDefaultShape,
            onlyIfSingle ?? !CanEditMultipleShapes, validNewShapeTypes ?? ValidNewShapeTypes);

    /// <summary>
    /// Scans the shapes once and returns false at the first shape that fails a check.
    /// </summary>
    private bool AllShapesMatchInternal<TShape, TConfiguration>(IEnumerable<IShape>? shapes, ShapeType newShapeType,
        Func<TShape, TConfiguration, bool>? predicate, bool onlyNonDefault, bool onlyIfSingle, IEnumerable<ShapeType>? validNewShapeTypes)
    {
        if (shapes == null)
            return false;
        var count = 0;
        var newShapeTypesList = validNewShapeTypes?.ToList();
        foreach (var shape in shapes)
        {
            count++;

            // With onlyIfSingle set, the scan stops at the second shape without checking it.
            if (onlyIfSingle && count > 1)
                return false;

            // A default shape fails when onlyNonDefault is set, or when a valid-type list exists
            // and does not contain newShapeType.
            if (shape.IsDefault)
            {
                if (onlyNonDefault)
                    return false;

                if (newShapeTypesList != null && !newShapeTypesList.Contains(newShapeType))
                    return false;
            }

            // Both the shape and its Configuration must have the requested types before the
            // predicate can run.
            if (shape is not TShape specShape ||
                shape.Configuration is not TConfiguration specConfig)
                return false;

            if (predicate != null && !predicate(specShape, specConfig))
                return false;
        }

        // An empty selection passes every loop check, so it gives false with onlyIfSingle set and
        // true otherwise.
        if (onlyIfSingle)
            return count == 1;

        return true;
    }
}
