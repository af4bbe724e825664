/*
 * Supplies static factory methods that each build a new value converter or template for the Header
 * control, with the shape of delegates that take a service provider or a parent and name scope.
 * The Build methods ignore those arguments and delegate to the nested HeaderResources class, so
 * every call returns a fresh instance and nothing is shared or cached between calls.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Media;
using Pelberia.Client.Controls.Avalonia.Converters;
using Pelberia.Themes.Avalonia.ValueConverters;

namespace Pelberia.Client.Controls.Tagging.Components {

    public partial class Header : UserControl {

        // The factories Header.Layout.axaml.cs registers and uses, over the resources below.
        private static object? BuildMatchingEnumToBoolConverter(IServiceProvider? _) => HeaderResources.CreateMatchingEnumToBoolConverter();
        private static object? BuildSkiaColorToBrushConverter(IServiceProvider? _) => HeaderResources.CreateSkiaColorToBrushConverter();
        private static object? BuildUInt16ToBorderThicknessPreviewConverter(IServiceProvider? _) => HeaderResources.CreateBorderThicknessPreviewConverter();
        private static object? BuildBoolToFontStyleConverter(IServiceProvider? _) => HeaderResources.CreateFontStyleConverter();
        private static object? BuildBoolToFontWeightConverter(IServiceProvider? _) => HeaderResources.CreateFontWeightConverter();
        private static object? BuildStringToFontFamilyConverter(IServiceProvider? _) => HeaderResources.CreateFontFamilyConverter();
        private static object? BuildTransparencyPercentageToOpacityConverter(IServiceProvider? _) => HeaderResources.CreateOpacityConverter();
        /// <summary>
        /// Build returns a template result wrapping the Border tree made in
        /// CreateSelectionTemplate, and Result unwraps its root control. The scope passed in here
        /// is unused, because the template registers its names in its own scope.
        /// </summary>
        private static Control BuildButtonTypeSelectorTemplate(RadioButton button, INameScope scope) => HeaderResources.CreateSelectionTemplate().Build(button)!.Result;
        /// <summary>
        /// Any item type is accepted because the data template is typed on object. The returned
        /// TextBlock reads DisplayValue through its binding.
        /// </summary>
        private static Control BuildOpacityItemTemplate(object item, INameScope scope) => HeaderResources.CreateTextTemplate().Build(item)!;

        private static class HeaderResources {
            public static MatchingEnumToBoolConverter CreateMatchingEnumToBoolConverter() {
                return new MatchingEnumToBoolConverter();
            }

            public static SkiaColorToBrushConverter CreateSkiaColorToBrushConverter() {
                return new SkiaColorToBrushConverter();
            }

            public static UInt16ToBorderThicknessPreviewConverter CreateBorderThicknessPreviewConverter() {
                return new UInt16ToBorderThicknessPreviewConverter();
            }

            /// <summary>
            /// A true input yields Italic and false yields Normal, so a bound flag toggles italics
            /// directly.
            /// </summary>
            public static BoolToFontStyleConverter CreateFontStyleConverter() {
                BoolToFontStyleConverter converter = new BoolToFontStyleConverter();
                converter.FalseValue = FontStyle.Normal;
                converter.TrueValue = FontStyle.Italic;
                return converter;
            }

            /// <summary>
            /// Same mapping as the style converter: true gives Bold, false gives Normal weight.
            /// </summary>
            public static BoolToAvaloniaFontWeightConverter CreateFontWeightConverter() {
                BoolToAvaloniaFontWeightConverter converter = new BoolToAvaloniaFontWeightConverter();
                converter.FalseValue = FontWeight.Normal;
                converter.TrueValue = FontWeight.Bold;
                return converter;
            }

            public static StringToFontFamilyConverter CreateFontFamilyConverter() {
                return new StringToFontFamilyConverter();
            }

            public static TransparencyPercentageToOpacityConverter CreateOpacityConverter() {
                return new TransparencyPercentageToOpacityConverter();
            }

            /// <summary>
            /// Replaces a button's visuals with a padded Border around a presenter of the button's
            /// content.
            /// </summary>
            public static IControlTemplate CreateSelectionTemplate() {
                return new FuncControlTemplate((parent, scope) => {
                    Border border = new Border();
                    border.Name = "SelectionBorder";
                    // Registering the Border in the template's name scope lets it be found by the
                    // name "SelectionBorder" within the template.
                    scope.Register("SelectionBorder", border);
                    // Setting padding at Template priority lets styles or local values on the
                    // Border override the 8 by 5 default.
                    border.SetValue(Decorator.PaddingProperty, new Thickness(8d, 5d, 8d, 5d), BindingPriority.Template);
                    ContentPresenter presenter = new ContentPresenter();
                    border.Child = presenter;
                    // The TemplateBinding forwards the templated control's Content into the
                    // presenter, so the button's content appears inside the Border.
                    presenter[!ContentPresenter.ContentProperty] = new TemplateBinding(ContentControl.ContentProperty);
                    return border;
                });
            }

            public static IDataTemplate CreateTextTemplate() {
                return new FuncDataTemplate<object>((item, scope) => {
                    TextBlock text = new TextBlock();
                    // Shows the item's display text (a TransparencyValue in the opacity box).
                    text.Bind(TextBlock.TextProperty, new Binding("DisplayValue"));
                    return text;
                });
            }
        }
    }
}
