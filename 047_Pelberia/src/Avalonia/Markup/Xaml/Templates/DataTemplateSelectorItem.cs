/*
 * One entry of a selector's Templates list: a Value paired with the DataTemplate given as its XAML
 * content.
 */
using Avalonia.Controls.Templates;
using Avalonia.Metadata;

namespace Avalonia.Markup.Xaml.Templates
{
    public class DataTemplateSelectorItem : AvaloniaObject
    {
        [Content]
        public IDataTemplate? DataTemplate { get; set; }

        public object? Value { get; set; }
    }
}
