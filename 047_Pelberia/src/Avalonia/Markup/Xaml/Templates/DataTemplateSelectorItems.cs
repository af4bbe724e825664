/*
 * A named list type for selector entries, so XAML can create and fill the Templates property.
 */
using Avalonia.Collections;

namespace Avalonia.Markup.Xaml.Templates
{
    public class DataTemplateSelectorItems : AvaloniaList<DataTemplateSelectorItem>
    {
    }
}
