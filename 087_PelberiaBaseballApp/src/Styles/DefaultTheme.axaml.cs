/*
 * Code-behind for an Avalonia Styles collection whose contents are defined in the matching XAML
 * file. Constructing the class loads that markup into the new instance.
 */
using System.Xml.Serialization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Media;
using Avalonia.Interactivity;
using Avalonia.Controls.Primitives;
using Avalonia.Metadata;
using Avalonia.Media.Imaging;
using Avalonia.Animation;
using Avalonia.Animation.Easings;
using Avalonia.Platform;
using Avalonia.Styling;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Layout;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Media.Transformation;
using Avalonia.Media.TextFormatting;
using Avalonia.Input.TextInput;
using Avalonia.Controls.Primitives.PopupPositioning;
namespace Pelberia.Baseball.App.Styles
{
    /// <summary>
    /// Interaction logic for DefaultTheme.xaml
    /// </summary>
    public partial class DefaultTheme : Avalonia.Styling.Styles
    {
        /// <summary>
        /// Fills this instance from its XAML. Without this call the theme would hold no styles or
        /// resources.
        /// </summary>
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        public DefaultTheme()
        {
            InitializeComponent();
        }
    }
}
