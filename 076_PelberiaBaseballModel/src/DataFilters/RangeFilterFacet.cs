using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Common;
using Pelberia.Filtering;
using ReactiveUI;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// One range of a range filter group: an event passes when the group's value of it lies between
/// <see cref="Minimum"/> and <see cref="Maximum"/>; a range as wide as the group's filters nothing.
/// </summary>
public class RangeFilterFacet<T> : SelectableModel, IFilterFacet<IMultiGameAtBatEvent>, IChildRange<T>
    where T : struct, IEquatable<T>, IComparable<T>
{
    private T _minimum;
    private T _maximum;
    private int _count;

    /// <summary>
    /// A range always takes part in its group's filtering (it starts selected); one that spans
    /// the group's whole range filters nothing.
    /// </summary>
    internal RangeFilterFacet(RangeFilterFacetGroup<T> parent, T minimum, T maximum)
        : base(true)
    {
        Parent = parent ?? throw new ArgumentNullException(nameof(parent));
        _minimum = minimum;
        _maximum = maximum;
    }

    public RangeFilterFacetGroup<T> Parent { get; }

    IReadOnlyRange<T> IChildRange<T>.Parent => Parent;

    public T Minimum
    {
        get => _minimum;
        set
        {
            this.RaiseAndSetIfChanged(ref _minimum, value);
            this.RaisePropertyChanged(nameof(IsEmpty));
            this.RaisePropertyChanged(nameof(Name));
        }
    }

    public T Maximum
    {
        get => _maximum;
        set
        {
            this.RaiseAndSetIfChanged(ref _maximum, value);
            this.RaisePropertyChanged(nameof(IsEmpty));
            this.RaisePropertyChanged(nameof(Name));
        }
    }

    /// <summary>The first facet of its group (the group re-raises it when its list changes).</summary>
    public bool IsFirst => ReferenceEquals(Parent.AllFacets.FirstOrDefault(), this);

    public bool IsEmpty => IsEmptyMinimum(Parent.Minimum) && IsEmptyMaximum(Parent.Maximum);

    public virtual string Name
    {
        get => $"{Minimum}-{Maximum}";
        set { }
    }

    public int Count
    {
        get => _count;
        private set => this.RaiseAndSetIfChanged(ref _count, value);
    }

    /// <summary>The lower bound does not narrow the group's range.</summary>
    internal bool IsEmptyMinimum() => IsEmptyMinimum(Parent.Minimum);

    /// <summary>The upper bound does not narrow the group's range.</summary>
    internal bool IsEmptyMaximum() => IsEmptyMaximum(Parent.Maximum);

    /// <summary>The lower bound does not narrow a range that starts at <paramref name="minimum"/>.</summary>
    internal bool IsEmptyMinimum(T minimum) => Minimum.CompareTo(minimum) <= 0;

    /// <summary>The upper bound does not narrow a range that ends at <paramref name="maximum"/>.</summary>
    internal bool IsEmptyMaximum(T maximum) => Maximum.CompareTo(maximum) >= 0;

    public RangeData<T> CreateRangeData() => new(Minimum, Maximum);

    protected virtual decimal ConvertToDecimal(T value) => Convert.ToDecimal(value);

    public virtual bool IsFiltered(IMultiGameAtBatEvent item)
    {
        ArgumentNullException.ThrowIfNull(item);
        if (IsEmpty)
            return false;
        var value = Parent.SelectPitchValue(item);
        return value.CompareTo(Minimum) < 0 || value.CompareTo(Maximum) > 0;
    }

    public void UpdateState(IEnumerable<IMultiGameAtBatEvent> items)
    {
        Count = items.Count(item => !IsFiltered(item));
    }
}
