/*
 * View model for one selectable value in a collection filter. It holds the raw value, derives a
 * display string from it, and tracks a three-way state of none, included or excluded. Setting
 * IsIncluded or IsExcluded to false clears the state to None even if the other flag was the one
 * set. Order, IsEmpty and DisplayValue drive sorting in the comparer, and HasSameValue matches
 * incoming values either by Equals or by their ToString text.
 */
using DynamicData.Kernel;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Splat;
using Pelberia.Client;
using System;
using System.Reactive.Linq;

namespace Pelberia.Controls.ViewModels;

public partial class CollectionFilterValue : ReactiveObject
{
    public const string EmptyString = "(empty)";

    private FilterSelectionState _state = FilterSelectionState.None;

    public FilterSelectionState State
    {
        get => _state;
        set
        {
            // IsSelectedChanged and the flag notifications fire only when the state actually
            // changes, so setting the same state again stays silent.
            if (this.TrySetAndRaiseIfChanged(ref _state, value, nameof(State)))
            {
                IsSelectedChanged?.Invoke(this, EventArgs.Empty);

                this.RaisePropertyChanged(nameof(IsIncluded));
                this.RaisePropertyChanged(nameof(IsExcluded));
                this.RaisePropertyChanged(nameof(IsNone));
            }
        }
    }

    public event EventHandler? IsSelectedChanged;

    public virtual string DisplayValue { get; private set; } = EmptyString;

    [Reactive]
    private bool _isEnabled = true;

    private object? _value;
    public object? Value
    {
        get => _value;
        private set
        {
            if (this.TrySetAndRaiseIfChanged(ref _value, value, nameof(Value)))
            {
                // The derived text is stored even when a subclass overrides DisplayValue; such a
                // subclass still raises the notification but shows its own text.
                DisplayValue = GetDisplayValue(value);
                this.RaisePropertyChanged(nameof(DisplayValue));
            }
        }
    }

    /// <summary>
    /// The check compares text, so a string value equal to EmptyString counts as empty too.
    /// </summary>
    public bool IsEmpty => DisplayValue == EmptyString;
    public bool IsFixed { get; protected set; }
    public bool IsAlwaysAvailable { get; set; } = false;

    public bool IsNone => _state == FilterSelectionState.None;
    public bool IsIncluded
    {
        get => _state == FilterSelectionState.Included;
        set => State = value 
            ? FilterSelectionState.Included 
            : FilterSelectionState.None;
    }
    public bool IsExcluded
    {
        get => _state == FilterSelectionState.Excluded;
        set => State = value 
            ? FilterSelectionState.Excluded 
            : FilterSelectionState.None;
    }

    public int? Order { get; set; }

    public CollectionFilterValue(object? value)
    {
        Value = value;
    }

    public bool HasSameValue(object? value, bool hasToMatchType = true)
    {
        if (value == null)
            return Value == null;

        if (Value == null)
            return false;

        if (hasToMatchType)
        {
            return value.Equals(Value);
        }

        // Loose match by text: 5 and "5" match because both print as "5".
        return string.Compare(value.ToString(), Value.ToString()) == 0;
    }

    /// <summary>
    /// Determines the string to show in UI. If null it does
    /// show <see cref="EmptyString"/>.
    /// </summary>
    protected virtual string GetDisplayValue(object? value)
    {
        if (value is string strVal)
            return string.IsNullOrEmpty(strVal)
                ? EmptyString
                : strVal;

        if (value == null)
            return EmptyString;

        return value.ToString();
    }
}
