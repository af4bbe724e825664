/*
 * Builds Avalonia style collections in code for several custom controls and for one set of court
 * resources. Each section pairs a Populate method, which fills a caller-supplied Styles, with a
 * Build method that creates an empty Styles and hands it to Populate. Most Populate methods walk
 * the style tree through a context, pushing each object as the current parent before configuring
 * it and popping it afterwards, so markup extensions and deferred templates can see their
 * ancestors. Control template visuals are not created here: each template stores a deferred
 * factory that runs a closure's Build later. Every Populate ends by attaching the context's name
 * scope when the root is a StyledElement and then completing that scope.
 */
using System;
using System.Linq;
using System.ComponentModel;
namespace CompiledAvaloniaXaml
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal partial class dp
    {
        /// <summary>
        /// Adds one style for CompareLegendItem with two setters: a border thickness and a deferred
        /// control template. The parent stack gets four pushes (styles, style, template setter,
        /// template) and four pops in reverse order, so it is back to empty before the name scope
        /// is handled.
        /// </summary>
        public static void PopulateCompareLegendItem(IServiceProvider serviceProvider, global::Avalonia.Styling.Styles styles)
        {
            // The context holds the service provider, a one-element array with dp.dq.Singleton,
            // and this markup's resource URI as a string; the other Populate methods build their
            // context the same way with their own entry and URI.
            XamlIlContext.Context<global::Avalonia.Styling.Styles> context = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(serviceProvider, new object[] { dp.dq.Singleton }, "avares://Pelberia/116_TelvaRiaControls/src/CompareLegendItem.xaml");
            // Root and intermediate root both point at the caller's collection before anything is
            // added, so anything that asks the context for the root during population gets this
            // same object.
            context.RootObject = styles;
            context.IntermediateRoot = styles;
            // Pushed first, so it sits at the bottom of the parent stack; the matching pop comes
            // last, after the style is added.
            context.PushParent(styles);
            global::Avalonia.Styling.Style style = new global::Avalonia.Styling.Style();
            context.PushParent(style);
            // A null previous selector with OfType matches CompareLegendItem wherever it appears;
            // OfType matches the exact type, so a subclass would need its own selector.
            style.Selector = global::Avalonia.Styling.Selectors.OfType(null, typeof(global::TelvaRia.Controls.CompareLegendItem));
            // Thickness with four arguments is left, top, right, bottom, so this draws a 3-unit
            // border on the left edge only and none on the other three.
            style.Setters.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty, Value = new global::Avalonia.Thickness(3, 0, 0, 0) });
            global::Avalonia.Styling.Setter templateSetter = new global::Avalonia.Styling.Setter();
            context.PushParent(templateSetter);
            templateSetter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty;
            global::Avalonia.Markup.Xaml.Templates.ControlTemplate template = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate();
            context.PushParent(template);
            // The factory keeps XamlClosure_1.Build together with the context, and the template
            // content is built from them each time the template is applied rather than now. The
            // setter and template are still on the parent stack at this point, which is why the
            // pops come after this call.
            template.Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(dp.XamlClosure_1.Build, context);
            context.PopParent();
            // The template is given to the setter only after its content factory is set and it has
            // been popped. The setter is added to the style only after its own pop.
            templateSetter.Value = template;
            context.PopParent();
            style.Setters.Add(templateSetter);
            context.PopParent();
            styles.Add(style);
            context.PopParent();
            // The name scope is attached only if the root object is itself a StyledElement. Either
            // way the scope is completed on the next line.
            if ((object)styles is global::Avalonia.StyledElement element)
            {
                global::Avalonia.Controls.NameScope.SetNameScope(element, context.AvaloniaNameScope);
            }
            // Completing the scope marks it finished, so names must all be registered before this
            // point.
            context.AvaloniaNameScope.Complete();
        }
        /// <summary>
        /// Creates a fresh empty collection and fills it through the Populate method, so the result
        /// equals calling Populate on an empty Styles.
        /// </summary>
        public static global::Avalonia.Styling.Styles BuildCompareLegendItem(IServiceProvider serviceProvider)
        {
            global::Avalonia.Styling.Styles styles = new global::Avalonia.Styling.Styles();
            PopulateCompareLegendItem(serviceProvider, styles);
            return styles;
        }
        /// <summary>
        /// Adds three styles in order: the CompareSelectionPresenter template, then the label
        /// TextBlocks, then the gpSummary TextBlocks. Each style is pushed and popped around its
        /// own setters, and the styles root stays pushed until the end.
        /// </summary>
        public static void PopulateCompareSelectionPresenter(IServiceProvider serviceProvider, global::Avalonia.Styling.Styles styles)
        {
            XamlIlContext.Context<global::Avalonia.Styling.Styles> context = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(serviceProvider, new object[] { dp.dr.Singleton }, "avares://Pelberia/116_TelvaRiaControls/src/CompareSelectionPresenter.xaml");
            context.RootObject = styles;
            context.IntermediateRoot = styles;
            context.PushParent(styles);

            global::Avalonia.Styling.Style presenterStyle = new global::Avalonia.Styling.Style();
            context.PushParent(presenterStyle);
            presenterStyle.Selector = global::Avalonia.Styling.Selectors.OfType(null, typeof(global::TelvaRia.Controls.CompareSelectionPresenter));
            global::Avalonia.Styling.Setter templateSetter = new global::Avalonia.Styling.Setter();
            context.PushParent(templateSetter);
            templateSetter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty;
            global::Avalonia.Markup.Xaml.Templates.ControlTemplate template = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate();
            context.PushParent(template);
            // The template's visuals come from XamlClosure_2.Build, run when the template is
            // applied to a control.
            template.Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(dp.XamlClosure_2.Build, context);
            context.PopParent();
            templateSetter.Value = template;
            context.PopParent();
            presenterStyle.Setters.Add(templateSetter);
            context.PopParent();
            styles.Add(presenterStyle);

            global::Avalonia.Styling.Style labelStyle = new global::Avalonia.Styling.Style();
            context.PushParent(labelStyle);
            // Read inside out, this is CompareSelectionPresenter, then /template/, then TextBlock,
            // then the class label. It matches only TextBlocks carrying that class that live
            // inside the presenter's template, not TextBlocks elsewhere.
            labelStyle.Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::TelvaRia.Controls.CompareSelectionPresenter))), typeof(global::Avalonia.Controls.TextBlock)), "label");
            labelStyle.Setters.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty, Value = global::Avalonia.Layout.VerticalAlignment.Center });
            labelStyle.Setters.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty, Value = global::Avalonia.Layout.HorizontalAlignment.Right });
            // Margin (0,0,4,0) leaves 4 units on the right side only, next to the right horizontal
            // alignment set above.
            labelStyle.Setters.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Layout.Layoutable.MarginProperty, Value = new global::Avalonia.Thickness(0, 0, 4, 0) });
            global::Avalonia.Styling.Setter labelFontSizeSetter = new global::Avalonia.Styling.Setter();
            context.PushParent(labelFontSizeSetter);
            labelFontSizeSetter.Property = global::Avalonia.Controls.TextBlock.FontSizeProperty;
            // A dynamic resource is looked up by key on the target at runtime. A change to
            // FontSizeVerySmall in an enclosing resource dictionary reaches the label without
            // restyling.
            global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension labelFontSizeResource = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("FontSizeVerySmall");
            // The target property is set only around the ProvideValue call and cleared right
            // after. A later extension therefore never sees a target meant for this setter; every
            // dynamic resource in this class follows the same set, call, clear order.
            context.ProvideTargetProperty = XamlIlHelpers.aff();
            // ProvideValue returns a binding, not a resolved value. The setter stores that binding
            // and it is resolved against each styled TextBlock.
            global::Avalonia.Data.IBinding labelFontSizeBinding = labelFontSizeResource.ProvideValue(context);
            context.ProvideTargetProperty = null;
            labelFontSizeSetter.Value = labelFontSizeBinding;
            context.PopParent();
            labelStyle.Setters.Add(labelFontSizeSetter);
            global::Avalonia.Styling.Setter labelForegroundSetter = new global::Avalonia.Styling.Setter();
            context.PushParent(labelForegroundSetter);
            labelForegroundSetter.Property = global::Avalonia.Controls.TextBlock.ForegroundProperty;
            // Label foreground also comes from a dynamic resource, ThemeForegroundLowBrush, with
            // the same set, call, clear order around ProvideValue.
            global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension labelForegroundResource = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("ThemeForegroundLowBrush");
            context.ProvideTargetProperty = XamlIlHelpers.aff();
            global::Avalonia.Data.IBinding labelForegroundBinding = labelForegroundResource.ProvideValue(context);
            context.ProvideTargetProperty = null;
            labelForegroundSetter.Value = labelForegroundBinding;
            context.PopParent();
            labelStyle.Setters.Add(labelForegroundSetter);
            context.PopParent();
            styles.Add(labelStyle);

            global::Avalonia.Styling.Style summaryStyle = new global::Avalonia.Styling.Style();
            context.PushParent(summaryStyle);
            // Same template-scoped chain as the label selector but for the class gpSummary, so the
            // two styles never target the same TextBlock unless one carries both classes.
            summaryStyle.Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::TelvaRia.Controls.CompareSelectionPresenter))), typeof(global::Avalonia.Controls.TextBlock)), "gpSummary");
            // Summary text is top-aligned and, unlike the label, gets only a dynamic font size and
            // no foreground or margin.
            summaryStyle.Setters.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty, Value = global::Avalonia.Layout.VerticalAlignment.Top });
            global::Avalonia.Styling.Setter summaryFontSizeSetter = new global::Avalonia.Styling.Setter();
            context.PushParent(summaryFontSizeSetter);
            summaryFontSizeSetter.Property = global::Avalonia.Controls.TextBlock.FontSizeProperty;
            global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension summaryFontSizeResource = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("FontSizeVerySmall");
            context.ProvideTargetProperty = XamlIlHelpers.aff();
            global::Avalonia.Data.IBinding summaryFontSizeBinding = summaryFontSizeResource.ProvideValue(context);
            context.ProvideTargetProperty = null;
            summaryFontSizeSetter.Value = summaryFontSizeBinding;
            context.PopParent();
            summaryStyle.Setters.Add(summaryFontSizeSetter);
            context.PopParent();
            styles.Add(summaryStyle);
            // Pops the styles root pushed at the start, leaving the stack balanced after three
            // style subtrees.
            context.PopParent();
            if ((object)styles is global::Avalonia.StyledElement element)
            {
                global::Avalonia.Controls.NameScope.SetNameScope(element, context.AvaloniaNameScope);
            }
            context.AvaloniaNameScope.Complete();
        }
        public static global::Avalonia.Styling.Styles BuildCompareSelectionPresenter(IServiceProvider serviceProvider)
        {
            global::Avalonia.Styling.Styles styles = new global::Avalonia.Styling.Styles();
            PopulateCompareSelectionPresenter(serviceProvider, styles);
            return styles;
        }
        /// <summary>
        /// Adds a single style for FilterContentControl whose only setter is a deferred template
        /// built by XamlClosure_3. The push and pop order is the same as for the legend item,
        /// without a border setter.
        /// </summary>
        public static void PopulateFilterContentControl(IServiceProvider serviceProvider, global::Avalonia.Styling.Styles styles)
        {
            XamlIlContext.Context<global::Avalonia.Styling.Styles> context = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(serviceProvider, new object[] { dp.du.Singleton }, "avares://Pelberia/116_TelvaRiaControls/src/FilterContentControl.xaml");
            context.RootObject = styles;
            context.IntermediateRoot = styles;
            context.PushParent(styles);
            global::Avalonia.Styling.Style style = new global::Avalonia.Styling.Style();
            context.PushParent(style);
            style.Selector = global::Avalonia.Styling.Selectors.OfType(null, typeof(global::TelvaRia.Controls.FilterContentControl));
            global::Avalonia.Styling.Setter templateSetter = new global::Avalonia.Styling.Setter();
            context.PushParent(templateSetter);
            templateSetter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty;
            global::Avalonia.Markup.Xaml.Templates.ControlTemplate template = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate();
            context.PushParent(template);
            template.Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(dp.XamlClosure_3.Build, context);
            context.PopParent();
            templateSetter.Value = template;
            context.PopParent();
            style.Setters.Add(templateSetter);
            context.PopParent();
            styles.Add(style);
            context.PopParent();
            if ((object)styles is global::Avalonia.StyledElement element)
            {
                global::Avalonia.Controls.NameScope.SetNameScope(element, context.AvaloniaNameScope);
            }
            context.AvaloniaNameScope.Complete();
        }
        public static global::Avalonia.Styling.Styles BuildFilterContentControl(IServiceProvider serviceProvider)
        {
            global::Avalonia.Styling.Styles styles = new global::Avalonia.Styling.Styles();
            PopulateFilterContentControl(serviceProvider, styles);
            return styles;
        }
        /// <summary>
        /// Adds one FiltrationSummary style that carries four converters as style resources, a
        /// transparent background and a deferred template built by XamlClosure_4. Bindings in that
        /// template can look up the converters by key.
        /// </summary>
        public static void PopulateFiltrationSummary(IServiceProvider serviceProvider, global::Avalonia.Styling.Styles styles)
        {
            XamlIlContext.Context<global::Avalonia.Styling.Styles> context = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(serviceProvider, new object[] { dp.dx.Singleton }, "avares://Pelberia/116_TelvaRiaControls/src/FiltrationSummary.xaml");
            context.RootObject = styles;
            context.IntermediateRoot = styles;
            context.PushParent(styles);
            global::Avalonia.Styling.Style style = new global::Avalonia.Styling.Style();
            context.PushParent(style);
            style.Selector = global::Avalonia.Styling.Selectors.OfType(null, typeof(global::TelvaRia.Controls.FiltrationSummary));
            // Two instances of the same converter class differ only in ShowWhenAny: true under
            // AnyItemsToVisibilityConverter, false under NoItemsToVisibilityConverter. Each key
            // must be unique in this dictionary, because Add on a dictionary throws when a key is
            // already present.
            style.Resources.Add("AnyItemsToVisibilityConverter", new global::TelvaRia.Controls.Converters.ItemsCountToVisibilityConverter { ShowWhenAny = true });
            style.Resources.Add("NoItemsToVisibilityConverter", new global::TelvaRia.Controls.Converters.ItemsCountToVisibilityConverter { ShowWhenAny = false });
            // Lookups go by key, so StringToVisibilityConverter is the name template bindings must
            // use even though the instance is an ObjectToBoolConverter.
            style.Resources.Add("StringToVisibilityConverter", new global::TelvaRia.Controls.Converters.ObjectToBoolConverter());
            style.Resources.Add("UppercaseConverter", new global::TelvaRia.Controls.Converters.UppercaseConverter());
            global::Avalonia.Styling.Setter backgroundSetter = new global::Avalonia.Styling.Setter();
            context.PushParent(backgroundSetter);
            backgroundSetter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty;
            // The background is parsed from the text Transparent by BrushConverter with invariant
            // culture and the context as type descriptor context. The result is cast to IBrush, so
            // a converter returning another type would throw here.
            backgroundSetter.Value = (global::Avalonia.Media.IBrush)new global::Avalonia.Media.BrushConverter().ConvertFrom((global::System.ComponentModel.ITypeDescriptorContext)context, global::System.Globalization.CultureInfo.InvariantCulture, "Transparent");
            context.PopParent();
            style.Setters.Add(backgroundSetter);
            global::Avalonia.Styling.Setter templateSetter = new global::Avalonia.Styling.Setter();
            context.PushParent(templateSetter);
            templateSetter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty;
            global::Avalonia.Markup.Xaml.Templates.ControlTemplate template = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate();
            context.PushParent(template);
            template.Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(dp.XamlClosure_4.Build, context);
            context.PopParent();
            templateSetter.Value = template;
            context.PopParent();
            style.Setters.Add(templateSetter);
            context.PopParent();
            styles.Add(style);
            context.PopParent();
            if ((object)styles is global::Avalonia.StyledElement element)
            {
                global::Avalonia.Controls.NameScope.SetNameScope(element, context.AvaloniaNameScope);
            }
            context.AvaloniaNameScope.Complete();
        }
        public static global::Avalonia.Styling.Styles BuildFiltrationSummary(IServiceProvider serviceProvider)
        {
            global::Avalonia.Styling.Styles styles = new global::Avalonia.Styling.Styles();
            PopulateFiltrationSummary(serviceProvider, styles);
            return styles;
        }
        /// <summary>
        /// Adds a GameRowButtonCell style with a NumberToBoolConverter resource, a border brush
        /// from a dynamic resource and a deferred template built by XamlClosure_6.
        /// </summary>
        public static void PopulateGameRowButtonCell(IServiceProvider serviceProvider, global::Avalonia.Styling.Styles styles)
        {
            XamlIlContext.Context<global::Avalonia.Styling.Styles> context = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(serviceProvider, new object[] { dp.dy.Singleton }, "avares://Pelberia/116_TelvaRiaControls/src/GameRowButtonCell.xaml");
            context.RootObject = styles;
            context.IntermediateRoot = styles;
            context.PushParent(styles);
            global::Avalonia.Styling.Style style = new global::Avalonia.Styling.Style();
            context.PushParent(style);
            style.Selector = global::Avalonia.Styling.Selectors.OfType(null, typeof(global::TelvaRia.Controls.GameRowButtonCell));
            style.Resources.Add("NumberToBoolConverter", new global::TelvaRia.Controls.Converters.NumberToBoolConverter());
            global::Avalonia.Styling.Setter borderBrushSetter = new global::Avalonia.Styling.Setter();
            context.PushParent(borderBrushSetter);
            borderBrushSetter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty;
            // ThemeBorderMidBrush is resolved at runtime on each styled cell, using the same set,
            // call, clear order around the target property as the other dynamic resources.
            global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension borderBrushResource = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("ThemeBorderMidBrush");
            context.ProvideTargetProperty = XamlIlHelpers.aff();
            global::Avalonia.Data.IBinding borderBrushBinding = borderBrushResource.ProvideValue(context);
            context.ProvideTargetProperty = null;
            borderBrushSetter.Value = borderBrushBinding;
            context.PopParent();
            style.Setters.Add(borderBrushSetter);
            global::Avalonia.Styling.Setter templateSetter = new global::Avalonia.Styling.Setter();
            context.PushParent(templateSetter);
            templateSetter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty;
            global::Avalonia.Markup.Xaml.Templates.ControlTemplate template = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate();
            context.PushParent(template);
            template.Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(dp.XamlClosure_6.Build, context);
            context.PopParent();
            templateSetter.Value = template;
            context.PopParent();
            style.Setters.Add(templateSetter);
            context.PopParent();
            styles.Add(style);
            context.PopParent();
            if ((object)styles is global::Avalonia.StyledElement element)
            {
                global::Avalonia.Controls.NameScope.SetNameScope(element, context.AvaloniaNameScope);
            }
            context.AvaloniaNameScope.Complete();
        }
        public static global::Avalonia.Styling.Styles BuildGameRowButtonCell(IServiceProvider serviceProvider)
        {
            global::Avalonia.Styling.Styles styles = new global::Avalonia.Styling.Styles();
            PopulateGameRowButtonCell(serviceProvider, styles);
            return styles;
        }
        /// <summary>
        /// Adds a single GameRowTextCell style whose only setter is a deferred template built by
        /// XamlClosure_7.
        /// </summary>
        public static void PopulateGameRowTextCell(IServiceProvider serviceProvider, global::Avalonia.Styling.Styles styles)
        {
            XamlIlContext.Context<global::Avalonia.Styling.Styles> context = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(serviceProvider, new object[] { dp.dz.Singleton }, "avares://Pelberia/116_TelvaRiaControls/src/GameRowTextCell.xaml");
            context.RootObject = styles;
            context.IntermediateRoot = styles;
            context.PushParent(styles);
            global::Avalonia.Styling.Style style = new global::Avalonia.Styling.Style();
            context.PushParent(style);
            style.Selector = global::Avalonia.Styling.Selectors.OfType(null, typeof(global::TelvaRia.Controls.GameRowTextCell));
            global::Avalonia.Styling.Setter templateSetter = new global::Avalonia.Styling.Setter();
            context.PushParent(templateSetter);
            templateSetter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty;
            global::Avalonia.Markup.Xaml.Templates.ControlTemplate template = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate();
            context.PushParent(template);
            template.Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(dp.XamlClosure_7.Build, context);
            context.PopParent();
            templateSetter.Value = template;
            context.PopParent();
            style.Setters.Add(templateSetter);
            context.PopParent();
            styles.Add(style);
            context.PopParent();
            if ((object)styles is global::Avalonia.StyledElement element)
            {
                global::Avalonia.Controls.NameScope.SetNameScope(element, context.AvaloniaNameScope);
            }
            context.AvaloniaNameScope.Complete();
        }
        public static global::Avalonia.Styling.Styles BuildGameRowTextCell(IServiceProvider serviceProvider)
        {
            global::Avalonia.Styling.Styles styles = new global::Avalonia.Styling.Styles();
            PopulateGameRowTextCell(serviceProvider, styles);
            return styles;
        }
        /// <summary>
        /// Unlike the other Populate methods, this one pushes no parents. Nothing here uses a
        /// markup extension or a deferred template, so the context serves only for its root fields
        /// and name scope.
        /// </summary>
        public static void PopulateBasketballCourtResources(IServiceProvider serviceProvider, global::Avalonia.Styling.Styles styles)
        {
            XamlIlContext.Context<global::Avalonia.Styling.Styles> context = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(serviceProvider, new object[] { dp.ef.Singleton }, "avares://Pelberia/116_TelvaRiaControls/src/HeatMap/Courts/Basketball/Resources.xaml");
            context.RootObject = styles;
            context.IntermediateRoot = styles;
            // The first style has no selector and no setters. It only holds four solid-color
            // brushes, each given a packed ARGB value through FromUInt32.
            global::Avalonia.Styling.Style resourceStyle = new global::Avalonia.Styling.Style();
            resourceStyle.Resources.Add("BrushDefaultBorder", new global::Avalonia.Media.SolidColorBrush { Color = global::Avalonia.Media.Color.FromUInt32(4285427310) });
            resourceStyle.Resources.Add("BrushDefaultFill", new global::Avalonia.Media.SolidColorBrush { Color = global::Avalonia.Media.Color.FromUInt32(4292072403) });
            resourceStyle.Resources.Add("BrushDefaultBackGround", new global::Avalonia.Media.SolidColorBrush { Color = global::Avalonia.Media.Color.FromUInt32(4294967295) });
            resourceStyle.Resources.Add("BrushZoneDefaultBorder", new global::Avalonia.Media.SolidColorBrush { Color = global::Avalonia.Media.Color.FromUInt32(4286611584) });
            styles.Add(resourceStyle);
            // Matches Grid elements carrying the class ZonesGridStyle and fixes opacity at 1 and
            // size at 500 by 470.
            global::Avalonia.Styling.Style zonesGridStyle = new global::Avalonia.Styling.Style { Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.Grid)), "ZonesGridStyle") };
            zonesGridStyle.Setters.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Visual.OpacityProperty, Value = 1d });
            // The d suffix keeps the boxed values double, which matches these double-typed
            // properties; an int boxed into a setter value would not be a double.
            zonesGridStyle.Setters.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Layout.Layoutable.WidthProperty, Value = 500d });
            zonesGridStyle.Setters.Add(new global::Avalonia.Styling.Setter { Property = global::Avalonia.Layout.Layoutable.HeightProperty, Value = 470d });
            styles.Add(zonesGridStyle);
            // No PopParent is needed before this check because nothing was pushed in this method.
            if ((object)styles is global::Avalonia.StyledElement element)
            {
                global::Avalonia.Controls.NameScope.SetNameScope(element, context.AvaloniaNameScope);
            }
            context.AvaloniaNameScope.Complete();
        }
        /// <summary>
        /// Returns a new collection holding the resource style and the zones grid style, in that
        /// order.
        /// </summary>
        public static global::Avalonia.Styling.Styles BuildBasketballCourtResources(IServiceProvider serviceProvider)
        {
            global::Avalonia.Styling.Styles styles = new global::Avalonia.Styling.Styles();
            PopulateBasketballCourtResources(serviceProvider, styles);
            return styles;
        }
    }
}
