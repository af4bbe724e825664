/*
 * Defines the application's default style set, which loads its styles from the XAML paired with
 * the class and rejects being built from a base URI.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Styling;
using System;

namespace Pelberia.Controls
{
    public class DefaultStyles : Styles
    {
        public DefaultStyles()
        {
            // Fills this Styles collection from the XAML markup that belongs to this class.
            AvaloniaXamlLoader.Load(this);
        }

        [Obsolete("use in xaml: <StyleInclude Source=\"avares://Synergy.Controls/DefaultStyles.xaml\" />")]
        public DefaultStyles(Uri baseUri)
        {
            // Every call with a base URI fails here, and the message describes the XAML include to
            // use instead.
            throw new NotSupportedException(@"This constructor not supported in avalonia 0.8+
Use DefaultStyles in xaml like:

<StyleInclude Source=""avares://Pelberia/116_TelvaRiaControls/src/DefaultStyles.xaml"" />

may be you've attempted using it like:
 <StyleIncludeByType Type=""sc:DefaultStyles"" />
");
        }
    }
}
