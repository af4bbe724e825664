/*
 * Builds data templates that show each item as a left-aligned, 14-point TextBlock. The font
 * follows the "DefaultFontFamily" dynamic resource, and the text is bound to the item itself. The
 * search-result variant routes the text through SearchResultConverter, while the plain variant
 * passes no converter.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Pelberia.Baseball.Core.ViewModels.Practice;
using Pelberia.Views;

namespace Pelberia.Baseball.App.Practice
{
    public partial class PracticeView : NavigationViewBase<IPracticeViewModel>
    {
        private static FuncDataTemplate<object> SearchResultTemplate()
        {
            return TextTemplate(SearchResultConverter);
        }

        private static FuncDataTemplate<object> PlainTextTemplate()
        {
            // A null converter leaves the binding to Avalonia's default conversion of the item
            // into the Text string.
            return TextTemplate(null);
        }

        private static FuncDataTemplate<object> TextTemplate(IValueConverter converter)
        {
            // The lambda runs once for each item, and it creates a new TextBlock every time.
            return new FuncDataTemplate<object>((value, namescope) =>
                {
                    var textBlock = new TextBlock()
                    {
                        [!TextBlock.FontFamilyProperty] = new DynamicResourceExtension("DefaultFontFamily"),
                        FontSize = 14,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        [!TextBlock.TextProperty] = new Binding()
                        {
                            Converter = converter,
                        },
                    };
                    return textBlock;
                });
        }
    }
}
