/*
 * Builds three Avalonia style collections in code: one for heat map layers and their items, one
 * for the message box layer, and one for the modal view. Each Populate method creates a
 * XamlIlContext from the caller's service provider and an avares URI, and makes the given Styles
 * the root. It then constructs Style objects, setting their selectors and setters directly, and
 * adds them to the root in order. Each Build method wraps its Populate method around a new Styles
 * instance. Control templates are stored as deferred factories, so their visual trees are created
 * only when a control applies the template.
 */
namespace CompiledAvaloniaXaml
{
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal partial class dp
    {
        /// <summary>
        /// Fills rootInstance with seven styles in a fixed order: the layer control template, the
        /// item defaults, then five background rules for item states. Order matters because when
        /// several matching styles set the same property at equal priority, the one added later
        /// wins, so the most specific state combinations come last.
        /// </summary>
        public static void PopulateHeatMapStyles(global::System.IServiceProvider param, global::Avalonia.Styling.Styles rootInstance)
        {
            // The context carries the caller's services, the extra object array and the avares URI
            // of the source document. Markup extensions and converters below receive this context
            // as their service provider, so it must exist before any value is resolved.
            var context = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(param, new object[] {dp.em.Singleton}, @"avares://Pelberia/116_TelvaRiaControls/src/HeatMap/Styles.xaml");
            context.RootObject = rootInstance;
            context.IntermediateRoot = rootInstance;
            var obj = rootInstance;
            // Keeps the parent stack in step with nesting: every PushParent below has a matching
            // PopParent, and this root push is undone just before the name scope is finished.
            context.PushParent(obj);
            var obj4 = new global::Avalonia.Styling.Style();
            // Is<T> matches HeatMapLayerControl and any type derived from it, unlike the OfType
            // selectors used for the item styles, which match only the exact type.
            obj4.Selector = global::Avalonia.Styling.Selectors.Is<global::TelvaRia.Controls.HeatMap.HeatMapLayerControl>(null);
            var obj8 = new global::Avalonia.Styling.Setter();
            obj8.Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty;
            // No template controls are created here. The factory keeps the context and calls
            // dp.XamlClosure_58.Build each time a control applies the template, so every control
            // gets its own tree.
            obj8.Value = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate{Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(dp.XamlClosure_58.Build, context)};
            obj4.Setters.Add(obj8);
            obj.Add(obj4);
            var obj13 = new global::Avalonia.Styling.Style();
            context.PushParent(obj13);
            // OfType matches only HeatMapLayerItem itself, so subclasses of the item get none of
            // these defaults or the item template.
            obj13.Selector = global::Avalonia.Styling.Selectors.OfType<global::TelvaRia.Controls.HeatMap.HeatMapLayerItem>(null);
            var obj17 = new global::Avalonia.Styling.Setter();
            context.PushParent(obj17);
            obj17.Property = global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty;
            var obj18 = new global::Avalonia.Media.BrushConverter();
            // The string "Transparent" is parsed into a brush using the invariant culture. The
            // context is passed as the type descriptor context, so the converter can use the same
            // services as the markup extensions.
            obj17.Value = (global::Avalonia.Media.IBrush)obj18.ConvertFrom((global::System.ComponentModel.ITypeDescriptorContext)context,global::System.Globalization.CultureInfo.InvariantCulture,(object)"Transparent");
            context.PopParent();
            obj13.Setters.Add(obj17);
            var obj20 = new global::Avalonia.Styling.Setter();
            context.PushParent(obj20);
            obj20.Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty;
            var obj21 = new global::Avalonia.Media.BrushConverter();
            obj20.Value = (global::Avalonia.Media.IBrush)obj21.ConvertFrom((global::System.ComponentModel.ITypeDescriptorContext)context,global::System.Globalization.CultureInfo.InvariantCulture,(object)"Transparent");
            context.PopParent();
            obj13.Setters.Add(obj20);
            var obj23 = new global::Avalonia.Styling.Setter();
            obj23.Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty;
            // Zero border thickness and zero padding (below) leave the item's content presenter
            // the full area, so its state backgrounds fill the item edge to edge.
            obj23.Value = new global::Avalonia.Thickness(0D, 0D, 0D, 0D);
            obj13.Setters.Add(obj23);
            var obj25 = new global::Avalonia.Styling.Setter();
            obj25.Property = global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty;
            obj25.Value = new global::Avalonia.Thickness(0D, 0D, 0D, 0D);
            obj13.Setters.Add(obj25);
            var obj27 = new global::Avalonia.Styling.Setter();
            obj27.Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty;
            obj27.Value = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate{Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(dp.XamlClosure_59.Build, context)};
            obj13.Setters.Add(obj27);
            context.PopParent();
            obj.Add(obj13);
            var obj32 = new global::Avalonia.Styling.Style();
            context.PushParent(obj32);
            // Equivalent to the selector text HeatMapLayerItem:pointerover /template/
            // ContentPresenter#PART_ContentPresenter. It styles the presenter named
            // PART_ContentPresenter inside the item's template while the pointer is over the item,
            // rather than the item itself.
            obj32.Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType<global::TelvaRia.Controls.HeatMap.HeatMapLayerItem>(null),":pointerover")),typeof(global::Avalonia.Controls.Presenters.ContentPresenter)),"PART_ContentPresenter");
            var obj36 = new global::Avalonia.Styling.Setter();
            context.PushParent(obj36);
            obj36.Property = global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty;
            // A dynamic resource is looked up by key at runtime, so the brush follows theme or
            // resource changes instead of being fixed when the style is built.
            var obj37 = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension(@"ThemeControlHighlightMidBrush");
            // The target property is set only for this one ProvideValue call and cleared right
            // after. This way the extension can tell which property it is filling, and later
            // extensions never see a stale target.
            context.ProvideTargetProperty = XamlIlHelpers.aff();
            var obj38 = obj37.ProvideValue(context);
            context.ProvideTargetProperty = null;
            obj36.Value = obj38;
            context.PopParent();
            obj32.Setters.Add(obj36);
            context.PopParent();
            obj.Add(obj32);
            var obj42 = new global::Avalonia.Styling.Style();
            context.PushParent(obj42);
            // Selected items get ThemeAccentBrush4. Because this style comes after the
            // pointer-over style, a selected item under the pointer keeps the selected brush
            // rather than the hover brush.
            obj42.Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType<global::TelvaRia.Controls.HeatMap.HeatMapLayerItem>(null),":selected")),typeof(global::Avalonia.Controls.Presenters.ContentPresenter)),"PART_ContentPresenter");
            var obj46 = new global::Avalonia.Styling.Setter();
            context.PushParent(obj46);
            obj46.Property = global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty;
            var obj47 = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension(@"ThemeAccentBrush4");
            context.ProvideTargetProperty = XamlIlHelpers.aff();
            var obj48 = obj47.ProvideValue(context);
            context.ProvideTargetProperty = null;
            obj46.Value = obj48;
            context.PopParent();
            obj42.Setters.Add(obj46);
            context.PopParent();
            obj.Add(obj42);
            var obj52 = new global::Avalonia.Styling.Style();
            context.PushParent(obj52);
            // Class selectors chain, so this matches only items carrying both :selected and
            // :focus, and it overrides the plain :selected rule above it.
            obj52.Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType<global::TelvaRia.Controls.HeatMap.HeatMapLayerItem>(null),":selected"),":focus")),typeof(global::Avalonia.Controls.Presenters.ContentPresenter)),"PART_ContentPresenter");
            var obj56 = new global::Avalonia.Styling.Setter();
            context.PushParent(obj56);
            obj56.Property = global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty;
            var obj57 = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension(@"ThemeAccentBrush3");
            context.ProvideTargetProperty = XamlIlHelpers.aff();
            var obj58 = obj57.ProvideValue(context);
            context.ProvideTargetProperty = null;
            obj56.Value = obj58;
            context.PopParent();
            obj52.Setters.Add(obj56);
            context.PopParent();
            obj.Add(obj52);
            var obj62 = new global::Avalonia.Styling.Style();
            context.PushParent(obj62);
            // Selected items under the pointer, focused or not, get ThemeAccentBrush3, the same
            // brush as selected and focused.
            obj62.Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType<global::TelvaRia.Controls.HeatMap.HeatMapLayerItem>(null),":selected"),":pointerover")),typeof(global::Avalonia.Controls.Presenters.ContentPresenter)),"PART_ContentPresenter");
            var obj66 = new global::Avalonia.Styling.Setter();
            context.PushParent(obj66);
            obj66.Property = global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty;
            var obj67 = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension(@"ThemeAccentBrush3");
            context.ProvideTargetProperty = XamlIlHelpers.aff();
            var obj68 = obj67.ProvideValue(context);
            context.ProvideTargetProperty = null;
            obj66.Value = obj68;
            context.PopParent();
            obj62.Setters.Add(obj66);
            context.PopParent();
            obj.Add(obj62);
            var obj72 = new global::Avalonia.Styling.Style();
            context.PushParent(obj72);
            // This rule needs all three classes and is added last, so it beats every earlier state
            // rule. For example, an item that is selected, focused and under the pointer also
            // matches the four rules above, but ends with ThemeAccentBrush2.
            obj72.Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType<global::TelvaRia.Controls.HeatMap.HeatMapLayerItem>(null),":selected"),":focus"),":pointerover")),typeof(global::Avalonia.Controls.Presenters.ContentPresenter)),"PART_ContentPresenter");
            var obj76 = new global::Avalonia.Styling.Setter();
            context.PushParent(obj76);
            obj76.Property = global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty;
            var obj77 = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension(@"ThemeAccentBrush2");
            context.ProvideTargetProperty = XamlIlHelpers.aff();
            var obj78 = obj77.ProvideValue(context);
            context.ProvideTargetProperty = null;
            obj76.Value = obj78;
            context.PopParent();
            obj72.Setters.Add(obj76);
            context.PopParent();
            obj.Add(obj72);
            // Pops the root pushed at the start, leaving the parent stack empty.
            context.PopParent();
            if (obj is global::Avalonia.StyledElement __rootStyledElement)
            {
                global::Avalonia.Controls.NameScope.SetNameScope(__rootStyledElement, context.AvaloniaNameScope);
            }
            // Closes the context's name scope once every object has been built, so the scope's
            // registrations are complete before the styles are used.
            context.AvaloniaNameScope.Complete();
        }
        /// <summary>
        /// Convenience entry point: builds and returns a fresh heat map style collection. Call
        /// PopulateHeatMapStyles directly to fill an existing instance instead.
        /// </summary>
        public static global::Avalonia.Styling.Styles BuildHeatMapStyles(global::System.IServiceProvider serviceProvider)
        {
            var __root = new global::Avalonia.Styling.Styles();
            PopulateHeatMapStyles(serviceProvider, __root);
            return __root;
        }
        /// <summary>
        /// Adds one style that gives every MessageBoxLayer its control template. Nothing in it
        /// resolves resources or nests setters, and no parent is pushed on the context, but the
        /// template factory still keeps this context for later use.
        /// </summary>
        public static void PopulateMessageBoxLayer(global::System.IServiceProvider param, global::Avalonia.Styling.Styles rootInstance)
        {
            var context = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(param, new object[] {dp.eo.Singleton}, @"avares://Pelberia/116_TelvaRiaControls/src/MessageBox/MessageBoxLayer.xaml");
            context.RootObject = rootInstance;
            context.IntermediateRoot = rootInstance;
            var obj = rootInstance;
            var obj4 = new global::Avalonia.Styling.Style();
            // OfType matches only MessageBoxLayer itself, so a derived class does not receive this
            // template from this style.
            obj4.Selector = global::Avalonia.Styling.Selectors.OfType<global::TelvaRia.Controls.MessageBoxLayer>(null);
            var obj8 = new global::Avalonia.Styling.Setter();
            obj8.Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty;
            obj8.Value = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate{Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(dp.XamlClosure_61.Build, context)};
            obj4.Setters.Add(obj8);
            obj.Add(obj4);
            if (obj is global::Avalonia.StyledElement __rootStyledElement)
            {
                global::Avalonia.Controls.NameScope.SetNameScope(__rootStyledElement, context.AvaloniaNameScope);
            }
            context.AvaloniaNameScope.Complete();
        }
        /// <summary>
        /// Returns a new Styles filled by PopulateMessageBoxLayer.
        /// </summary>
        public static global::Avalonia.Styling.Styles BuildMessageBoxLayer(global::System.IServiceProvider serviceProvider)
        {
            var __root = new global::Avalonia.Styling.Styles();
            PopulateMessageBoxLayer(serviceProvider, __root);
            return __root;
        }
        /// <summary>
        /// Adds a single ModalView style that holds a converter resource, alignment, border and
        /// padding defaults, and the control template. Every push of a style, setter or template
        /// onto the context is paired with a pop, so the stack is back to empty before the name
        /// scope is completed.
        /// </summary>
        public static void PopulateModalView(global::System.IServiceProvider param, global::Avalonia.Styling.Styles rootInstance)
        {
            var context = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(param, new object[] {dp.eq.Singleton}, @"avares://Pelberia/116_TelvaRiaControls/src/MessageBox/ModalView.xaml");
            context.RootObject = rootInstance;
            context.IntermediateRoot = rootInstance;
            var obj = rootInstance;
            context.PushParent(obj);
            var obj4 = new global::Avalonia.Styling.Style();
            context.PushParent(obj4);
            obj4.Selector = global::Avalonia.Styling.Selectors.OfType<global::TelvaRia.Controls.ModalView>(null);
            var obj10 = new global::TelvaRia.Controls.Converters.OrBoolConverter();
            var obj11 = (object)"OrBoolConverter";
            // The OrBoolConverter instance is stored in this style's Resources under the string
            // key OrBoolConverter, so lookups from controls the style applies to, including
            // template contents, can find it. Adding through IDictionary throws if the key already
            // exists, so the key must stay unique within this style.
            var obj12 = (global::System.Collections.Generic.IDictionary<object, object>)obj4.Resources;
            obj12.Add(obj11, obj10);
            var obj17 = new global::Avalonia.Styling.Setter();
            obj17.Property = global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty;
            // Modal views align to the top of their container by default instead of stretching
            // vertically.
            obj17.Value = global::Avalonia.Layout.VerticalAlignment.Top;
            obj4.Setters.Add(obj17);
            var obj21 = new global::Avalonia.Styling.Setter();
            context.PushParent(obj21);
            obj21.Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty;
            var obj22 = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension(@"ThemeBorderMidBrush");
            context.ProvideTargetProperty = XamlIlHelpers.aff();
            var obj23 = obj22.ProvideValue(context);
            context.ProvideTargetProperty = null;
            obj21.Value = obj23;
            context.PopParent();
            obj4.Setters.Add(obj21);
            var obj24 = new global::Avalonia.Styling.Setter();
            obj24.Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty;
            // One-pixel border on all four sides, drawn with the dynamic ThemeBorderMidBrush set
            // just above.
            obj24.Value = new global::Avalonia.Thickness(1D, 1D, 1D, 1D);
            obj4.Setters.Add(obj24);
            var obj26 = new global::Avalonia.Styling.Setter();
            obj26.Property = global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty;
            // Thickness takes left, top, right, bottom, so the content gets 16 on three sides and
            // 32 at the bottom.
            obj26.Value = new global::Avalonia.Thickness(16D, 16D, 16D, 32D);
            obj4.Setters.Add(obj26);
            var obj28 = new global::Avalonia.Styling.Setter();
            context.PushParent(obj28);
            obj28.Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty;
            // Here the template object is created first and pushed on the context before its
            // deferred content is attached. This makes the template the current parent while the
            // factory is set up.
            var obj29 = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate();
            context.PushParent(obj29);
            obj29.Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(dp.XamlClosure_62.Build, context);
            context.PopParent();
            obj28.Value = obj29;
            context.PopParent();
            obj4.Setters.Add(obj28);
            context.PopParent();
            obj.Add(obj4);
            context.PopParent();
            if (obj is global::Avalonia.StyledElement __rootStyledElement)
            {
                global::Avalonia.Controls.NameScope.SetNameScope(__rootStyledElement, context.AvaloniaNameScope);
            }
            context.AvaloniaNameScope.Complete();
        }
        /// <summary>
        /// Returns a new Styles filled by PopulateModalView, using the given service provider for
        /// resource and converter lookups.
        /// </summary>
        public static global::Avalonia.Styling.Styles BuildModalView(global::System.IServiceProvider serviceProvider)
        {
            var __root = new global::Avalonia.Styling.Styles();
            PopulateModalView(serviceProvider, __root);
            return __root;
        }
    }
}
