/*
 * Binds one editable value to the current shape selection. Each new selection loads the value
 * shown from the shapes. Writing Value validates it, pushes it into every selected shape through
 * UpdateShapeAction and records undo and redo in the history recorder. When the selected shapes
 * agree, the value is theirs; when they differ or none are selected, it is default. Optional
 * property names keep the value in step when shapes or their configuration change elsewhere. Flush
 * and IsDirtyTo copy or compare the value between shapes, and Dispose detaches every handler and
 * subscription.
 */
using Pelberia.Client.Skia.Shapes.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Pelberia.Client.Skia.Primitives;
using DynamicData.Binding;
using ReactiveUI;

namespace Pelberia.Client.Controls.Skia.ViewModels;

public class ConfigPropertyViewModel<T> : BaseConfigPropertyViewModel, INotifyDataErrorInfo, IDisposable
{
    /// <summary>
    /// _setValue carries validated values from the Value setter to the subscription that writes
    /// them to shapes; _newValueSet announces the value after it is applied, undone or redone.
    /// </summary>
    private readonly Subject<T> _setValue = new();
    private readonly Subject<T> _newValueSet = new();
    private readonly IHistoryActionsRecorder _historyActionsRecorder;
    private readonly string _shapeConfigPropertyChangedName;
    private readonly string _shapePropertyChangedName;
    private readonly IDataValidator<T> _dataValidator;
    private readonly IEqualityComparer<T> _valueComparer;
    protected CompositeDisposable Disposables { get; } = [];

    private IEnumerable<IShape> _selectionSnapshot = Enumerable.Empty<IShape>();

    /// <summary>
    /// Set only while SetValue raises PropertyChanged, so a nested set made by a bound view during
    /// that notification returns false instead of recursing.
    /// </summary>
    private bool _isSettingValue;

    private T _value;

    private readonly ObservableAsPropertyHelper<bool> _isEditable;

    private string _error;

    private ShapeType _newShapeTypeSnapshot;

    protected Func<IEnumerable<IShape>, ShapeType, bool> IsEditableSelector { get; set; }
    protected Func<IShape, T> ValueSelector { get; set; }
    protected Action<IShape, T> UpdateShapeAction { get; set; }

    public ConfigPropertyViewModel()
    {

    }

    public ConfigPropertyViewModel(IHistoryActionsRecorder historyActionsRecorder,
        ISchedulerProvider schedulerProvider,
        IObservable<IEnumerable<IShape>> selectedShapesObservable,
        IObservable<ShapeType> newShapeTypeObservable,
        Func<IEnumerable<IShape>, ShapeType, bool> isEditableSelector,
        Func<IShape, T> valueSelector,
        Action<IShape, T> updateShapeAction,
        IEqualityComparer<T>? valueComparer = null,
        IDataValidator<T>? dataValidator = null,
        T defaultValue = default,
        string? shapeConfigPropertyChangedName = null,
        string? shapePropertyChangedName = null,
        bool isFlushable = true,
        string? description = null,
        string? historyBatchId = null)
    {
        ArgumentNullException.ThrowIfNull(historyActionsRecorder);
        ArgumentNullException.ThrowIfNull(selectedShapesObservable);
        _historyActionsRecorder = historyActionsRecorder;
        IsEditableSelector = isEditableSelector;
        ValueSelector = valueSelector;
        UpdateShapeAction = updateShapeAction;
        _value = defaultValue;
        _shapeConfigPropertyChangedName = shapeConfigPropertyChangedName;
        _shapePropertyChangedName = shapePropertyChangedName;
        _valueComparer = valueComparer ?? EqualityComparer<T>.Default;
        _dataValidator = dataValidator;
        IsFlushable = isFlushable;
        Description = description;
        // Runs after the selectors and fields are assigned but before any subscription, so a
        // subclass can replace them before their first use.
        TryOverrideParameters();
        // CombineLatest emits only after both the selection and new-shape-type streams have
        // emitted once, so IsEditable stays false until then.
        _isEditable = selectedShapesObservable.CombineLatest(newShapeTypeObservable)
            .Select(combined => IsEditableSelector(combined.First, combined.Second))
            .ToProperty(this, x => x.IsEditable, scheduler: schedulerProvider.MainThread).DisposeWith(Disposables);

        selectedShapesObservable.ObserveOn(schedulerProvider.CurrentThread).Subscribe(selectedShapes =>
        {
            if (!string.IsNullOrWhiteSpace(_shapeConfigPropertyChangedName))
            {
                // Handlers come off the previous selection before the snapshot is replaced;
                // otherwise shapes no longer selected would keep refreshing this value.
                _selectionSnapshot.ForEach(k =>
                    k.Configuration.PropertyChanged -= Configuration_PropertyChanged);
            }

            if (!string.IsNullOrWhiteSpace(_shapePropertyChangedName))
            {
                _selectionSnapshot.ForEach(k =>
                    (k).PropertyChanged -= Shape_PropertyChanged);
            }
            
            _selectionSnapshot = selectedShapes;
            // SetValue updates only the shown value and bypasses _setValue, so changing the
            // selection never writes to shapes or history.
            SetValue(GetUnderlyingValueFromShape());
            
            if (!string.IsNullOrWhiteSpace(_shapeConfigPropertyChangedName))
            {
                _selectionSnapshot.ForEach(k =>
                    k.Configuration.PropertyChanged += Configuration_PropertyChanged);
            }

            if (!string.IsNullOrWhiteSpace(_shapePropertyChangedName))
            {
                _selectionSnapshot.ForEach(k =>
                    (k).PropertyChanged += Shape_PropertyChanged);
            }

        }).DisposeWith(Disposables);

        newShapeTypeObservable.ObserveOn(schedulerProvider.CurrentThread).Subscribe(shapeType =>
        {
            _newShapeTypeSnapshot = shapeType;
        }).DisposeWith(Disposables);

        // Example: two shapes hold 3 and 5 and the new value is 5. The first differs, so one
        // snapshot is recorded and both get 5; undo restores 3 and 5. If both already hold 5,
        // nothing is recorded, but _newValueSet still fires.
        _setValue.ObserveOn(ImmediateScheduler.Instance).Subscribe(value =>
        {
            if (!IsEditableSelector(_selectionSnapshot, _newShapeTypeSnapshot))
            {
                return;
            }

            var newValue = value;
            var selectedShapesOldState = _selectionSnapshot.Select(k => GetShapeChangeState(k, newValue)).ToList();

            if (selectedShapesOldState.Any(shapeState => !_valueComparer.Equals(shapeState.OldValue, newValue)))
            {
                // The closures capture the old-state list and newValue. The snapshot is recorded
                // before the shapes are updated.
                historyActionsRecorder.Snapshot(() =>
                {
                    Undo(selectedShapesOldState, newValue);
                }, () =>
                {
                    Redo(selectedShapesOldState, newValue);
                }, historyBatchId);

                selectedShapesOldState.ForEach(shape => UpdateShapeAction.Invoke(shape.Shape, newValue));
            }
            
            _newValueSet.OnNext(newValue);
        }).DisposeWith(Disposables);
    }

    protected virtual void TryOverrideParameters()
    {

    }

    /// <summary>
    /// Pairs a shape with the value it held before the change; subclasses can override
    /// GetShapeChangeState to capture more.
    /// </summary>
    protected class ShapeChangeState
    {
        public ShapeChangeState(IShape shape, T oldValue)
        {
            Shape = shape;
            OldValue = oldValue;
        }

        public IShape Shape { get; }

        public T OldValue { get; }
    }

    protected virtual ShapeChangeState GetShapeChangeState(IShape shape, T newValue)
    {
        return new ShapeChangeState(shape, ValueSelector(shape));
    }
    
    /// <summary>
    /// Restores each shape's own old value, then recomputes Value from the shapes. Mixed old values
    /// therefore show as default. Notifying directly instead of using the setter keeps undo from
    /// recording new history.
    /// </summary>
    protected virtual void Undo(List<ShapeChangeState> selectedShapesOldState, T newValue)
    {
        selectedShapesOldState.ForEach(shape => UpdateShapeAction.Invoke(shape.Shape, shape.OldValue));
        _value = GetValueFromShapes(selectedShapesOldState.Select(k => k.Shape));
        this.RaisePropertyChanged(nameof(Value));
        _newValueSet.OnNext(Value);
    }

    protected virtual void Redo(List<ShapeChangeState> selectedShapesOldState, T newValue)
    {
        selectedShapesOldState.ForEach(shape => UpdateShapeAction.Invoke(shape.Shape, newValue));
        _value = GetValueFromShapes(selectedShapesOldState.Select(k => k.Shape));
        this.RaisePropertyChanged(nameof(Value));
        _newValueSet.OnNext(Value);
    }

    private void Shape_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Refreshes only when the named property changed and the recomputed value really differs,
        // which avoids redundant notifications.
        if (e.PropertyName == _shapePropertyChangedName &&
            !_valueComparer.Equals(Value, GetUnderlyingValueFromShape()))
        {
            RefreshValue();
        }
    }

    private void Configuration_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == _shapeConfigPropertyChangedName &&
            !_valueComparer.Equals(Value, GetUnderlyingValueFromShape()))
        {
            RefreshValue();
        }
    }

    /// <summary>
    /// No shapes gives default and one shape gives its value. Several shapes give the first value
    /// only if all match under _valueComparer: [2,2,2] gives 2, and [2,3] gives default.
    /// </summary>
    private T? GetValueFromShapes(IEnumerable<IShape>? shapes)
    {
        if (shapes == null || !shapes.Any())
        {
            return default;
        }

        var firstValue = ValueSelector(shapes.First());
        if (shapes.Count() == 1)
        {
            return firstValue;
        }

        if (!shapes.All(shape => _valueComparer.Equals(ValueSelector(shape), firstValue)))
        {
            return default;
        }

        return firstValue;
    }

    /// <summary>
    /// Copies the common value of fromShapes onto toShape with no history; if they disagree,
    /// toShape receives default.
    /// </summary>
    public override void Flush(IShape toShape, IEnumerable<IShape> fromShapes)
    {
        if (!IsFlushable) return;
        var value = GetValueFromShapes(fromShapes);
        UpdateShapeAction.Invoke(toShape, value);
    }

    /// <summary>
    /// False when not flushable, when thisShape is null or when otherShapes is empty. Otherwise
    /// disagreeing others count as default, so thisShape is dirty unless its own value is also
    /// default.
    /// </summary>
    public override bool IsDirtyTo(IShape thisShape, IEnumerable<IShape> otherShapes)
    {
        if (!IsFlushable) return false;
        var otherShapesList = otherShapes.ToList();
        var thisValue = GetValueFromShapes([thisShape]);
        var otherValue = GetValueFromShapes(otherShapesList);
        return thisShape != null && otherShapesList.Any() && !thisValue.EqualsWithNullCheck(otherValue);
    }

    public T Value
    {
        get => _value;
        set
        {
            // SetValue has already stored and announced the value; this returns early when the
            // value is unchanged, both null or re-entrant.
            if (!SetValue(value))
            {
                return;
            }

            // Validate writes straight into _error, bypassing the Error setter, hence the explicit
            // notification in the else branch. An invalid value stays shown but never reaches the
            // shapes.
            if (_dataValidator == null || _dataValidator.Validate(value, out _error))
            {
                _setValue.OnNext(value);
            }
            else
            {
                this.RaisePropertyChanged(nameof(Error));
            }

            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(nameof(Value)));
        }
    }

    public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

    public override bool IsEditable => _isEditable.Value;

    /// <summary>
    /// Reloads from the selection and notifies, with no validation, no history and no write to
    /// shapes.
    /// </summary>
    public virtual void RefreshValue()
    {
        _value = GetUnderlyingValueFromShape();
        this.RaisePropertyChanged(nameof(Value));
    }

    public T GetUnderlyingValueFromShape()
    {
        return GetValueFromShapes(_selectionSnapshot);
    }

    public bool HasErrors => !string.IsNullOrEmpty(Error);

    public IObservable<T> NewValueSetObservable => _newValueSet;

    public string Error
    {
        get => _error;
        set => this.RaiseAndSetIfChanged(ref _error, value);
    }

    public IEnumerable GetErrors(string propertyName)
    {
        // string.Empty serves as an empty sequence. A stored Error is preferred; otherwise the
        // current Value is validated again.
        if (_dataValidator == null || propertyName != nameof(Value)) return string.Empty;
        if (!string.IsNullOrWhiteSpace(Error)) return new[] { Error };
        return !_dataValidator.Validate(Value, out var error) ? new[] { error } : string.Empty;
    }

    protected virtual bool SetValue(T newValue)
    {
        // Clears any earlier error on every attempt, including ones that are then rejected.
        Error = null;
        if (_isSettingValue || (_value == null && newValue == null))
        {
            return false;
        }

        if (_valueComparer.Equals(_value, newValue)) return false;
        _isSettingValue = true;
        _value = newValue;
        this.RaisePropertyChanged(nameof(Value));
        _isSettingValue = false;
        return true;
    }

    /// <summary>
    /// Each shape gets its own value, with no editability check, no validation and no batch id.
    /// Pairs already equal are dropped: for A 1→1 and B 2→4, only B is recorded and applied, in one
    /// snapshot.
    /// </summary>
    public void SetValuesPerShape(IReadOnlyCollection<(IShape Shape, T NewValue)> values)
    {
        ArgumentNullException.ThrowIfNull(values);

        var changes = values
            .Select(value => (Shape: value.Shape, OldValue: ValueSelector(value.Shape), NewValue: value.NewValue))
            .Where(change => !_valueComparer.Equals(change.OldValue, change.NewValue))
            .ToList();

        if (changes.Count == 0)
        {
            return;
        }

        _historyActionsRecorder.Snapshot(() => ApplyValuesPerShape(changes.Select(change => (change.Shape, change.OldValue))),
            () => ApplyValuesPerShape(changes.Select(change => (change.Shape, change.NewValue))));
        ApplyValuesPerShape(changes.Select(change => (change.Shape, change.NewValue)));
    }

    private void ApplyValuesPerShape(IEnumerable<(IShape Shape, T NewValue)> values)
    {
        // After applying, Value is recomputed from the whole current selection, which may include
        // shapes not in this list.
        values.ForEach(value => UpdateShapeAction.Invoke(value.Shape, value.NewValue));
        RefreshValue();
        _newValueSet.OnNext(Value);
    }

    public void Dispose()
    {
        // Detaches from the current selection even when no property names were given; removing an
        // event handler that was never added has no effect.
        _selectionSnapshot.ForEach(k =>
            k.Configuration.PropertyChanged -= Configuration_PropertyChanged);
        _selectionSnapshot.ForEach(k =>
            k.PropertyChanged -= Shape_PropertyChanged);

        Disposables.Dispose();
    }
}
