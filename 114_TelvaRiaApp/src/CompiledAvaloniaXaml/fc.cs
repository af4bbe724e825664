/*
 * Builds Avalonia style collections in code for a numeric text input, two radio button looks,
 * range slider thumb borders and the scroll viewer background. Each fill method takes an existing
 * Styles instance, creates a XAML context rooted at it, adds Style objects with selectors and
 * setters, and then completes the name scope. Each companion method creates an empty Styles and
 * returns it once the fill method has run. Theme colours go through CreateDynamicResourceSetter,
 * which needs the context's parent stack pushed and popped in matching order around each object.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Styling;
using TelvaRia.App.Views.Shared;
using Pelberia.Controls;

namespace CompiledAvaloniaXaml
{
    internal partial class fc
    {
        /// <summary>
        /// Creates a setter whose value follows a theme resource by key. The setter is pushed as
        /// the current parent so the resource extension can see where its value will land while it
        /// runs.
        /// </summary>
        private static Setter CreateDynamicResourceSetter(XamlIlContext.Context<Styles> context, AvaloniaProperty property, string resourceKey)
        {
            var setter = new Setter();
            context.PushParent(setter);
            setter.Property = property;
            var resource = new DynamicResourceExtension(resourceKey);
            // The target property is set only for the ProvideValue call and cleared right after,
            // so later markup extensions that share this context do not see a stale target.
            context.ProvideTargetProperty = XamlIlHelpers.bfm();
            var binding = resource.ProvideValue(context);
            context.ProvideTargetProperty = null;
            // The stored value is the binding the extension returns, not a brush. The brush is
            // looked up by key when the style applies and follows later changes to that resource.
            setter.Value = binding;
            // Matches the push of the setter above, so the caller's parent stack is back where it
            // was.
            context.PopParent();
            return setter;
        }

        /// <summary>
        /// Fills the given collection with the NumberInput look: base appearance and template,
        /// border brushes for pointer-over, focus and error, an I-beam cursor, and a background for
        /// invalid input.
        /// </summary>
        public static void bkc(IServiceProvider serviceProvider, Styles styles)
        {
            // The resource URI gives the context its base location and document identity.
            var context = new XamlIlContext.Context<Styles>(serviceProvider,
                new object[] { fc.fp.Singleton }, "avares://Pelberia/114_TelvaRiaApp/src/Styles/Controls/NumberInput.xaml");
            context.RootObject = styles;
            context.IntermediateRoot = styles;
            // The collection itself is the bottom of the parent stack and is popped at the end of
            // the method.
            context.PushParent(styles);

            // Builds a selector for the Border named "border" inside the template of a NumberInput
            // that has the given pseudo-class. For example, ":focus" gives NumberInput:focus
            // /template/ Border#border.
            static Selector TemplateBorder(string pseudoClass) =>
                Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(
                    Selectors.OfType(null, typeof(NumberInput)), pseudoClass)), typeof(Border)), "border");

            var numberInputStyle = new Style();
            context.PushParent(numberInputStyle);
            numberInputStyle.Selector = Selectors.OfType(null, typeof(NumberInput));
            // The pattern allows an optional leading sign followed by zero or more digits, so the
            // empty string and a lone "-" also match.
            numberInputStyle.Setters.Add(new Setter { Property = TextBoxRegex.RegexProperty, Value = "^[-+]?[0-9]*$" });
            // Caps the text at 11 characters, counting the sign.
            numberInputStyle.Setters.Add(new Setter { Property = TextBox.MaxLengthProperty, Value = 11 });
            numberInputStyle.Setters.Add(CreateDynamicResourceSetter(context, TemplatedControl.BackgroundProperty, "ThemeBackgroundBrush"));
            numberInputStyle.Setters.Add(CreateDynamicResourceSetter(context, TemplatedControl.BorderBrushProperty, "ThemeBorderLowBrush"));
            // Thickness takes left, top, right and bottom, so every edge is 1 except the bottom
            // edge, which is 2.
            numberInputStyle.Setters.Add(new Setter { Property = TemplatedControl.BorderThicknessProperty, Value = new Thickness(1d, 1d, 1d, 2d) });
            numberInputStyle.Setters.Add(CreateDynamicResourceSetter(context, TextBox.SelectionBrushProperty, "HighlightBrush"));
            numberInputStyle.Setters.Add(CreateDynamicResourceSetter(context, TextBox.SelectionForegroundBrushProperty, "HighlightForegroundBrush"));
            numberInputStyle.Setters.Add(new Setter { Property = TemplatedControl.PaddingProperty, Value = new Thickness(8d, 6d, 8d, 6d) });

            var templateSetter = new Setter();
            // The setter and then the template are pushed so the deferred content factory is
            // created with them on the parent stack.
            context.PushParent(templateSetter);
            templateSetter.Property = TemplatedControl.TemplateProperty;
            var template = new ControlTemplate();
            context.PushParent(template);
            // Template content is not built here. The factory keeps the context and runs the
            // closure's Build each time the template is applied to a control.
            template.Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(fc.XamlClosure_22.Build, context);
            context.PopParent();
            templateSetter.Value = template;
            context.PopParent();
            numberInputStyle.Setters.Add(templateSetter);
            // Pops the NumberInput style, leaving the collection as the current parent again.
            context.PopParent();
            styles.Add(numberInputStyle);

            var pointerOverStyle = new Style();
            context.PushParent(pointerOverStyle);
            // Shows a stronger border brush while the pointer is over the input.
            pointerOverStyle.Selector = TemplateBorder(":pointerover");
            pointerOverStyle.Setters.Add(CreateDynamicResourceSetter(context, Border.BorderBrushProperty, "ThemeBorderHighBrush"));
            context.PopParent();
            styles.Add(pointerOverStyle);

            var focusStyle = new Style();
            context.PushParent(focusStyle);
            focusStyle.Selector = TemplateBorder(":focus");
            focusStyle.Setters.Add(CreateDynamicResourceSetter(context, Border.BorderBrushProperty, "ThemeBorderHighBrush"));
            context.PopParent();
            styles.Add(focusStyle);

            var errorStyle = new Style();
            context.PushParent(errorStyle);
            // Targets the same Border property as the pointer-over and focus styles, so an input
            // that is focused and in error matches more than one of these selectors.
            errorStyle.Selector = TemplateBorder(":error");
            errorStyle.Setters.Add(CreateDynamicResourceSetter(context, Border.BorderBrushProperty, "ErrorBrush"));
            context.PopParent();
            styles.Add(errorStyle);

            // Uses the same selector as the main style. It needs no parent push because it uses no
            // markup extension.
            var cursorStyle = new Style { Selector = Selectors.OfType(null, typeof(NumberInput)) };
            cursorStyle.Setters.Add(new Setter { Property = InputElement.CursorProperty, Value = Cursor.Parse("IBeam") });
            styles.Add(cursorStyle);

            var invalidStyle = new Style();
            context.PushParent(invalidStyle);
            // Matches only while IsValidProperty equals false. Once the input becomes valid again,
            // this background no longer applies.
            invalidStyle.Selector = Selectors.PropertyEquals(Selectors.OfType(null, typeof(NumberInput)), NumberInput.IsValidProperty, false);
            var invalidBackgroundSetter = new Setter();
            context.PushParent(invalidBackgroundSetter);
            invalidBackgroundSetter.Property = TemplatedControl.BackgroundProperty;
            // The converter parses the colour string with the invariant culture, and the context
            // is passed in as its type descriptor context.
            invalidBackgroundSetter.Value = (IBrush)new BrushConverter().ConvertFrom(
                (ITypeDescriptorContext)context, CultureInfo.InvariantCulture, "#22FF0000");
            context.PopParent();
            invalidStyle.Setters.Add(invalidBackgroundSetter);
            context.PopParent();
            styles.Add(invalidStyle);

            context.PopParent();
            // Runs after every object has been built, so all names registered during construction
            // are in place.
            context.AvaloniaNameScope.Complete();
        }

        /// <summary>
        /// Returns a fresh collection filled by bkc.
        /// </summary>
        public static Styles bkd(IServiceProvider serviceProvider)
        {
            var styles = new Styles();
            bkc(serviceProvider, styles);
            return styles;
        }

        /// <summary>
        /// Fills the collection with two RadioButton looks. The "plainRadioButton" class fades its
        /// content by check state, and the "shadowButton" class gives a fixed-size button with a
        /// theme background and a custom template.
        /// </summary>
        public static void bke(IServiceProvider serviceProvider, Styles styles)
        {
            var context = new XamlIlContext.Context<Styles>(serviceProvider,
                new object[] { fc.fq.Singleton }, "avares://Pelberia/114_TelvaRiaApp/src/Styles/Controls/RadioButtonStyles.xaml");
            context.RootObject = styles;
            context.IntermediateRoot = styles;
            context.PushParent(styles);

            // Builds a selector for the ContentPresenter inside the template of a plainRadioButton
            // in the given state. For example, ":unchecked" gives
            // RadioButton.plainRadioButton:unchecked /template/ ContentPresenter.
            static Selector PlainPresenter(string pseudoClass) =>
                Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Class(
                    Selectors.OfType(null, typeof(RadioButton)), "plainRadioButton"), pseudoClass)), typeof(ContentPresenter));

            // No parent is pushed for this style, so the deferred template gets the context with
            // only the collection on its parent stack.
            var plainStyle = new Style { Selector = Selectors.Class(Selectors.OfType(null, typeof(RadioButton)), "plainRadioButton") };
            plainStyle.Setters.Add(new Setter
            {
                Property = TemplatedControl.TemplateProperty,
                Value = new ControlTemplate
                {
                    Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(fc.XamlClosure_23.Build, context)
                }
            });
            styles.Add(plainStyle);

            var plainCheckedStyle = new Style { Selector = PlainPresenter(":checked") };
            // A checked plain button shows its content at full opacity.
            plainCheckedStyle.Setters.Add(new Setter { Property = Visual.OpacityProperty, Value = 1d });
            styles.Add(plainCheckedStyle);

            var plainUncheckedStyle = new Style { Selector = PlainPresenter(":unchecked") };
            // Unchecked and indeterminate buttons both dim their content to 0.3.
            plainUncheckedStyle.Setters.Add(new Setter { Property = Visual.OpacityProperty, Value = 0.3d });
            styles.Add(plainUncheckedStyle);

            var plainIndeterminateStyle = new Style { Selector = PlainPresenter(":indeterminate") };
            plainIndeterminateStyle.Setters.Add(new Setter { Property = Visual.OpacityProperty, Value = 0.3d });
            styles.Add(plainIndeterminateStyle);

            var shadowStyle = new Style();
            context.PushParent(shadowStyle);
            shadowStyle.Selector = Selectors.Class(Selectors.OfType(null, typeof(RadioButton)), "shadowButton");
            shadowStyle.Setters.Add(CreateDynamicResourceSetter(context, TemplatedControl.BackgroundProperty, "ThemePanelBackgroundLowBrush"));
            shadowStyle.Setters.Add(CreateDynamicResourceSetter(context, TemplatedControl.BorderBrushProperty, "ThemeBorderLowBrush"));
            // Width and height are fixed at 45, making the button square.
            shadowStyle.Setters.Add(new Setter { Property = Layoutable.WidthProperty, Value = 45d });
            shadowStyle.Setters.Add(new Setter { Property = Layoutable.HeightProperty, Value = 45d });
            // Padding is one unit larger on the right and bottom (4, 4, 5, 5) than on the left and
            // top.
            shadowStyle.Setters.Add(new Setter { Property = TemplatedControl.PaddingProperty, Value = new Thickness(4d, 4d, 5d, 5d) });
            shadowStyle.Setters.Add(new Setter
            {
                Property = TemplatedControl.TemplateProperty,
                Value = new ControlTemplate
                {
                    Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(fc.XamlClosure_24.Build, context)
                }
            });
            context.PopParent();
            styles.Add(shadowStyle);

            var shadowCheckedStyle = new Style();
            context.PushParent(shadowCheckedStyle);
            // A checked shadow button only changes its foreground, to a theme brush. Its
            // background and border stay as set by the base style.
            shadowCheckedStyle.Selector = Selectors.Class(Selectors.Class(Selectors.OfType(null, typeof(RadioButton)), "shadowButton"), ":checked");
            shadowCheckedStyle.Setters.Add(CreateDynamicResourceSetter(context, TemplatedControl.ForegroundProperty, "ThemeLinkMidBrush"));
            context.PopParent();
            styles.Add(shadowCheckedStyle);

            var shadowPointerOverStyle = new Style
            {
                Selector = Selectors.Class(Selectors.Class(Selectors.OfType(null, typeof(RadioButton)), "shadowButton"), ":pointerover")
            };
            // Hovering lowers opacity to 0.7 whether or not the button is checked.
            shadowPointerOverStyle.Setters.Add(new Setter { Property = Visual.OpacityProperty, Value = 0.7d });
            styles.Add(shadowPointerOverStyle);

            context.PopParent();
            context.AvaloniaNameScope.Complete();
        }

        public static Styles bkf(IServiceProvider serviceProvider)
        {
            var styles = new Styles();
            bke(serviceProvider, styles);
            return styles;
        }

        /// <summary>
        /// Fills the collection with corner radii for the two slider thumb borders. No markup
        /// extension is used, so the parent stack is never pushed here.
        /// </summary>
        public static void bkg(IServiceProvider serviceProvider, Styles styles)
        {
            var context = new XamlIlContext.Context<Styles>(serviceProvider,
                new object[] { fc.fr.Singleton }, "avares://Pelberia/114_TelvaRiaApp/src/Styles/Controls/RangeSliderStyles.xaml");
            context.RootObject = styles;
            context.IntermediateRoot = styles;

            // The selector checks only the type and the name, so it matches any Border named
            // "maxThumbBorder", wherever it appears.
            var maxThumbStyle = new Style { Selector = Selectors.Name(Selectors.OfType(null, typeof(Border)), "maxThumbBorder") };
            maxThumbStyle.Setters.Add(new Setter { Property = Border.CornerRadiusProperty, Value = new CornerRadius(2d, 2d, 2d, 2d) });
            styles.Add(maxThumbStyle);

            var minThumbStyle = new Style { Selector = Selectors.Name(Selectors.OfType(null, typeof(Border)), "minThumbBorder") };
            minThumbStyle.Setters.Add(new Setter { Property = Border.CornerRadiusProperty, Value = new CornerRadius(2d, 2d, 2d, 2d) });
            styles.Add(minThumbStyle);

            // Completes the name scope even though this method registers no names of its own.
            context.AvaloniaNameScope.Complete();
        }

        /// <summary>
        /// Returns a fresh collection filled by bkg.
        /// </summary>
        public static Styles bkh(IServiceProvider serviceProvider)
        {
            var styles = new Styles();
            bkg(serviceProvider, styles);
            return styles;
        }

        /// <summary>
        /// Fills the collection with one style that gives every ScrollViewer its background from
        /// the "AppBackground" resource.
        /// </summary>
        public static void bki(IServiceProvider serviceProvider, Styles styles)
        {
            var context = new XamlIlContext.Context<Styles>(serviceProvider,
                new object[] { fc.fs.Singleton }, "avares://Pelberia/114_TelvaRiaApp/src/Styles/Controls/ScrollViewerStyles.xaml");
            context.RootObject = styles;
            context.IntermediateRoot = styles;
            context.PushParent(styles);

            var scrollViewerStyle = new Style();
            context.PushParent(scrollViewerStyle);
            scrollViewerStyle.Selector = Selectors.OfType(null, typeof(ScrollViewer));
            scrollViewerStyle.Setters.Add(CreateDynamicResourceSetter(context, TemplatedControl.BackgroundProperty, "AppBackground"));
            context.PopParent();
            styles.Add(scrollViewerStyle);

            context.PopParent();
            context.AvaloniaNameScope.Complete();
        }

        /// <summary>
        /// Returns a fresh collection filled by bki.
        /// </summary>
        public static Styles bkj(IServiceProvider serviceProvider)
        {
            var styles = new Styles();
            bki(serviceProvider, styles);
            return styles;
        }
    }
}
