/*
 * Shows an enum value as the name returned by its GetApiEnumName extension.
 */
using System;
using TelvaRia.Model.Extensions;

namespace TelvaRia.App.Converters;

public abstract class EnumToEnumNameConverter<TEnum> : EnumToValueConverter<TEnum>
        where TEnum : Enum
{
    protected override object? ConvertEnumToValue(TEnum enumValue)
    {
        return enumValue.GetApiEnumName();
    }
}
