using System;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using ReactiveUI;

namespace TelvaRia.Model.DataFilters;

/// <summary>
/// One value of a filtration enum as a filter entity: Name and OrderNo come from the value's
/// [Display] attribute (the enum name and the value itself when it has none).
/// </summary>
public class EnumEntity<TEnum> : PelberiaDataFilterEntity, IEnumEntity where TEnum : Enum
{
    private bool _isAvailable = true;

    public EnumEntity(TEnum value)
    {
        Value = value;
        var display = typeof(TEnum).GetField(value.ToString())?.GetCustomAttribute<DisplayAttribute>();
        Name = display?.GetName() ?? value.ToString();
        OrderNo = display?.GetOrder() ?? Convert.ToInt32(value);
    }

    public TEnum Value { get; }

    int IEnumEntity.Value => Convert.ToInt32(Value);

    public override string Name { get; }

    public int OrderNo { get; }

    public bool IsAvailable
    {
        get => _isAvailable;
        set => this.RaiseAndSetIfChanged(ref _isAvailable, value);
    }

    public override bool Equals(IFilterEntity? other) => other is EnumEntity<TEnum> e && Equals(e.Value, Value);

    public override bool Equals(object? obj) => obj is IFilterEntity e && Equals(e);

    public override int GetHashCode() => Value.GetHashCode();

    public override void RefreshFacet(FilterRefreshContext context)
    {
    }

    public override string ToString() => Name;
}
