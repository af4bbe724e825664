using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;
using Pelberia.Editor.Model.Configuration;

namespace Pelberia.Client.Controls.Tagging.Converters;

/// <summary>
/// True when the info dialog of the kind given as parameter is to be offered: the bound
/// kind-to-flag dictionary holds true for it, or the bound list of kinds holds it.
/// </summary>
public class InfoDialogKindDictionaryToBoolConverter : IValueConverter
{
    public static InfoDialogKindDictionaryToBoolConverter Instance { get; } = new();

    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (parameter is not InfoDialogKind kind)
        {
            return false;
        }

        return value switch
        {
            IReadOnlyDictionary<InfoDialogKind, bool> flags => flags.TryGetValue(kind, out var visible) && visible,
            IDictionary<InfoDialogKind, bool> flags => flags.TryGetValue(kind, out var visible) && visible,
            IEnumerable<InfoDialogKind> kinds => kinds.Contains(kind),
            _ => false,
        };
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
