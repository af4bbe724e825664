/*
 * Builds Avalonia style collections in code for link-styled TextBlocks, for text inputs (TextBox,
 * AutoCompleteBox and TextBoxRegex) and for ToggleButtonEx buttons whose arrow turns when checked.
 * Each factory method builds a new Styles object on every call, so they share no state and can be
 * called in any order. Most colours are theme brushes looked up by resource key at runtime rather
 * than fixed values. The selectors match element type, style class, pseudo-class such as
 * :pointerover or :checked, and named parts inside a control template.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;
using Pelberia.Controls;
using AvaloniaStyles = Avalonia.Styling.Styles;

namespace TelvaRia.App.Views.Main.Styles.Controls
{
    internal static partial class ControlStyles
    {
        /// <summary>
        /// Only a TextBlock with the "link" class is affected. The base rule centres its text and
        /// uses the mid link brush. Hover adds a hand cursor and the high brush. The disabled rule
        /// sets only Foreground, so it leaves alone any cursor that the hover rule has set.
        /// </summary>
        public static AvaloniaStyles CreateTextBlockStyles()
        {
            // The collection is new on each call, so two callers get independent Styles and no
            // Setter objects are shared between them.
            return new AvaloniaStyles
            {
                new Style(x => x.OfType<TextBlock>().Class("link"))
                {
                    // DynamicResourceExtension resolves the brush key against the resources
                    // reachable from the styled control, and it tracks changes to that resource,
                    // so a theme switch recolours links without rebuilding the style.
                    Setters =
                    {
                        new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center),
                        new Setter(TextBlock.ForegroundProperty, new DynamicResourceExtension("ThemeLinkMidBrush")),
                    }
                },
                new Style(x => x.OfType<TextBlock>().Class("link").Class(":pointerover"))
                {
                    Setters =
                    {
                        new Setter(InputElement.CursorProperty, new Cursor(StandardCursorType.Hand)),
                        new Setter(TextBlock.ForegroundProperty, new DynamicResourceExtension("ThemeLinkHighBrush")),
                    }
                },
                new Style(x => x.OfType<TextBlock>().Class("link").Class(":disabled"))
                {
                    Setters =
                    {
                        new Setter(TextBlock.ForegroundProperty, new DynamicResourceExtension("ThemeForegroundBrush")),
                    }
                },
            };
        }

        /// <summary>
        /// A style with a class in its selector outranks the plain TextBox style whatever their
        /// order, so "selectableTextBlock" and "large" keep their own Padding and BorderThickness:
        /// a "large" box has Padding 16,4,16,4, and a selectable one no border or padding.
        /// </summary>
        public static AvaloniaStyles CreateTextBoxStyles()
        {
            // The plain TextBox, AutoCompleteBox and TextBoxRegex rules give the same look:
            // padding 8,6,8,6, a 1 px border with a 2 px bottom edge, and the low border brush.
            // The Template() selectors reach inside a control's template and match only parts of
            // that type with the exact name "border" or "watermark". The "border" part gets
            // corners of radius 3, and the watermark gets the theme foreground at full opacity. A
            // "searchBox" is left-aligned, 300 wide and takes at most 100 characters. A "large"
            // box has a 16 font in a 48-high box with its content centred vertically.
            return new AvaloniaStyles
            {
                new Style(x => x.OfType<TextBox>().Class("selectableTextBlock"))
                {
                    // This makes a TextBox look like plain text: a transparent background with no
                    // border or padding. IsReadOnly still lets the user select and copy the text
                    // but blocks edits.
                    Setters =
                    {
                        new Setter(TemplatedControl.BackgroundProperty, Brush.Parse("Transparent")),
                        new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0d, 0d, 0d, 0d)),
                        new Setter(TemplatedControl.PaddingProperty, new Thickness(0d, 0d, 0d, 0d)),
                        new Setter(TextBox.IsReadOnlyProperty, true),
                    }
                },
                new Style(x => x.OfType<TextBox>().Class("searchBox"))
                {
                    Setters =
                    {
                        new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left),
                        new Setter(Layoutable.WidthProperty, 300d),
                        new Setter(TextBox.MaxLengthProperty, 100),
                    }
                },
                new Style(x => x.OfType<TextBox>().Class("large"))
                {
                    Setters =
                    {
                        new Setter(TemplatedControl.FontSizeProperty, 16d),
                        new Setter(Layoutable.HeightProperty, 48d),
                        new Setter(TemplatedControl.PaddingProperty, new Thickness(16d, 4d, 16d, 4d)),
                        new Setter(TextBox.VerticalContentAlignmentProperty, VerticalAlignment.Center),
                    }
                },
                new Style(x => x.OfType<TextBox>())
                {
                    Setters =
                    {
                        new Setter(TemplatedControl.PaddingProperty, new Thickness(8d, 6d, 8d, 6d)),
                        new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1d, 1d, 1d, 2d)),
                        new Setter(TemplatedControl.BorderBrushProperty, new DynamicResourceExtension("ThemeBorderLowBrush")),
                    }
                },
                new Style(x => x.OfType<TextBox>().Template().OfType<Border>().Name("border"))
                {
                    Setters =
                    {
                        new Setter(Border.CornerRadiusProperty, new CornerRadius(3d, 3d, 3d, 3d)),
                    }
                },
                new Style(x => x.OfType<TextBox>().Template().OfType<TextBlock>().Name("watermark"))
                {
                    Setters =
                    {
                        new Setter(TextBlock.ForegroundProperty, new DynamicResourceExtension("ThemeForegroundBrush")),
                        new Setter(Visual.OpacityProperty, 1.0d),
                    }
                },
                new Style(x => x.OfType<AutoCompleteBox>())
                {
                    Setters =
                    {
                        new Setter(TemplatedControl.PaddingProperty, new Thickness(8d, 6d, 8d, 6d)),
                        new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1d, 1d, 1d, 2d)),
                        new Setter(TemplatedControl.BorderBrushProperty, new DynamicResourceExtension("ThemeBorderLowBrush")),
                    }
                },
                new Style(x => x.OfType<TextBoxRegex>())
                {
                    Setters =
                    {
                        new Setter(TemplatedControl.PaddingProperty, new Thickness(8d, 6d, 8d, 6d)),
                        new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1d, 1d, 1d, 2d)),
                        new Setter(TemplatedControl.BorderBrushProperty, new DynamicResourceExtension("ThemeBorderLowBrush")),
                    }
                },
                new Style(x => x.OfType<TextBoxRegex>().Template().OfType<Border>().Name("border"))
                {
                    Setters =
                    {
                        new Setter(Border.CornerRadiusProperty, new CornerRadius(3d, 3d, 3d, 3d)),
                    }
                },
            };
        }

        /// <summary>
        /// The "toggleButtonWithPadding" class swaps in a built template and then turns the arrow
        /// part inside it. With the class alone the arrow Border has a rotation of 0; when the
        /// button is also :checked, the rotation becomes 90 degrees, a quarter turn. The arrow
        /// rules only match if the built template contains a Border named exactly "arrow".
        /// </summary>
        public static AvaloniaStyles CreateToggleButtonExStyles()
        {
            // Each call creates new RotateTransform instances, so a transform is never shared
            // between two Styles collections built by separate calls.
            return new AvaloniaStyles
            {
                new Style(x => x.OfType<ToggleButtonEx>().Class("toggleButtonWithPadding"))
                {
                    // FuncControlTemplate calls BuildToggleButtonWithPaddingTemplate with the
                    // button and its name scope each time a matching button applies its template.
                    // The border thickness is 0 here, so the border brush is not drawn unless
                    // another style sets a thickness. The padding of 2 on every side and the
                    // centred content alignments are handed to the template through the button's
                    // own properties.
                    Setters =
                    {
                        new Setter(TemplatedControl.BackgroundProperty, new DynamicResourceExtension("AppTransparentBrush")),
                        new Setter(TemplatedControl.BorderBrushProperty, new StyleResourceExtension("ThemeBorderLowBrush")),
                        new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0d, 0d, 0d, 0d)),
                        new Setter(TemplatedControl.ForegroundProperty, new StyleResourceExtension("ThemeForegroundBrush")),
                        new Setter(TemplatedControl.PaddingProperty, new Thickness(2d, 2d, 2d, 2d)),
                        new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center),
                        new Setter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center),
                        new Setter(TemplatedControl.TemplateProperty, new FuncControlTemplate<ToggleButtonEx>(BuildToggleButtonWithPaddingTemplate)),
                    }
                },
                new Style(x => x.OfType<ToggleButtonEx>().Class("toggleButtonWithPadding").Template().OfType<Border>().Name("arrow"))
                {
                    Setters =
                    {
                        new Setter(Visual.RenderTransformProperty, new RotateTransform { Angle = 0d }),
                    }
                },
                new Style(x => x.OfType<ToggleButtonEx>().Class("toggleButtonWithPadding").Class(":checked").Template().OfType<Border>().Name("arrow"))
                {
                    Setters =
                    {
                        new Setter(Visual.RenderTransformProperty, new RotateTransform { Angle = 90d }),
                    }
                },
            };
        }

        /// <summary>
        /// The template of "toggleButtonWithPadding": ToggleButtonEx's own (the arrow Border, shown when
        /// ShowCheckMark, before the content, inside a border that takes the button's brushes and padding).
        /// </summary>
        private static Control BuildToggleButtonWithPaddingTemplate(ToggleButtonEx button, INameScope scope)
            => ToggleButtonEx.BuildTemplate(button, scope);
    }
}
