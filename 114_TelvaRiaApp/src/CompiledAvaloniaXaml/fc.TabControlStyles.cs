/*
 * Builds the tab styling into a supplied Styles collection: a template and layout rules for
 * TabControl, then appearance, template and state rules for TabItem. The single method bkm drives
 * this. It creates a XamlIlContext rooted at the collection, adds each Style in order, and finally
 * attaches and completes the context's name scope. The context's parent stack is pushed before
 * each object whose children need ancestor lookup and popped after, so the pushes and pops must
 * stay balanced. Theme-dependent values come from DynamicResourceExtension bindings, so they
 * follow later resource changes; sizes and the white foreground are fixed values.
 */
#nullable enable
using System;
using System.ComponentModel;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Styling;
using AvaloniaStyles = global::Avalonia.Styling.Styles;

namespace CompiledAvaloniaXaml
{
    internal partial class fc
    {
        public static void bkm(IServiceProvider c, AvaloniaStyles e)
        {
            // The context carries the service provider c, an extra object array holding
            // fu.Singleton, and the resource URI of the source styles. Markup extensions and
            // converters called later receive this context as their service provider.
            XamlIlContext.Context<AvaloniaStyles> xamlIlContext =
                new XamlIlContext.Context<AvaloniaStyles>(c, new object[] { fu.Singleton }, "avares://Pelberia/114_TelvaRiaApp/src/Styles/Controls/TabControlStyles.xaml");
            // RootObject and IntermediateRoot both point at the Styles collection being filled, so
            // resource lookups made through the context start from it.
            xamlIlContext.RootObject = e;
            xamlIlContext.IntermediateRoot = e;
            AvaloniaStyles typedRoot = e;
            AvaloniaStyles stylesObj = typedRoot;
            // The Styles collection is the bottom of the parent stack; it is popped only after
            // every style has been added.
            xamlIlContext.PushParent(stylesObj);

            // Template rule for every TabControl. It is pushed as a parent so the deferred
            // template content can see its ancestors when built.
            Style tabControlStyle = new Style();
            xamlIlContext.PushParent(tabControlStyle);
            tabControlStyle.Selector = Selectors.OfType((Selector)null, typeof(TabControl));
            Setter tabControlTemplateSetter = new Setter();
            xamlIlContext.PushParent(tabControlTemplateSetter);
            tabControlTemplateSetter.Property = TemplatedControl.TemplateProperty;
            ControlTemplate tabControlTemplate = new ControlTemplate();
            xamlIlContext.PushParent(tabControlTemplate);
            // The template body is not built here. DeferredTransformationFactoryV2 wraps
            // XamlClosure_28.Build with this context, so the visual tree is created each time the
            // template is applied to a TabControl.
            tabControlTemplate.Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(
                new Func<IServiceProvider, object>(XamlClosure_28.Build),
                xamlIlContext);
            // Pops the template, then the setter, then the style, in reverse order of their
            // pushes.
            xamlIlContext.PopParent();
            tabControlTemplateSetter.Value = tabControlTemplate;
            xamlIlContext.PopParent();
            tabControlStyle.Setters.Add((ISetter)tabControlTemplateSetter);
            xamlIlContext.PopParent();
            stylesObj.Add((IStyle)tabControlStyle);

            // Targets the Border named PART_ItemsPresenterBorder inside any TabControl template
            // and gives it a 1-unit bottom edge only, since Thickness takes left, top, right,
            // bottom.
            Style itemsBorderStyle = new Style { Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.OfType((Selector)null, typeof(TabControl))), typeof(Border)), "PART_ItemsPresenterBorder") };
            itemsBorderStyle.Setters.Add((ISetter)new Setter { Property = Border.BorderThicknessProperty, Value = new Thickness(0.0, 0.0, 0.0, 1.0) });
            stylesObj.Add((IStyle)itemsBorderStyle);

            // Same border, but only when the TabControl carries the itemsLeft class; the thickness
            // drops to 0. It is added after the general rule, so where both match this one is
            // applied later.
            Style itemsLeftBorderStyle = new Style { Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.OfType((Selector)null, typeof(TabControl)), "itemsLeft")), typeof(Border)), "PART_ItemsPresenterBorder") };
            itemsLeftBorderStyle.Setters.Add((ISetter)new Setter { Property = Border.BorderThicknessProperty, Value = new Thickness(0.0, 0.0, 0.0, 0.0) });
            stylesObj.Add((IStyle)itemsLeftBorderStyle);

            // TabStripPlacement-specific rules follow in pairs or triples. Padding on the control
            // adds 4 units on the side where the strip sits: Top gives (0,4,0,0).
            Style topPaddingStyle = new Style { Selector = Selectors.PropertyEquals(Selectors.OfType((Selector)null, typeof(TabControl)), TabControl.TabStripPlacementProperty, Dock.Top) };
            topPaddingStyle.Setters.Add((ISetter)new Setter { Property = TemplatedControl.PaddingProperty, Value = new Thickness(0.0, 4.0, 0.0, 0.0) });
            stylesObj.Add((IStyle)topPaddingStyle);

            // Sets the DockPanel.Dock attached property on the items border to Top, matching the
            // placement, so a docking parent puts the strip on that side.
            Style topBorderStyle = new Style { Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.PropertyEquals(Selectors.OfType((Selector)null, typeof(TabControl)), TabControl.TabStripPlacementProperty, Dock.Top)), typeof(Border)), "PART_ItemsPresenterBorder") };
            topBorderStyle.Setters.Add((ISetter)new Setter { Property = DockPanel.DockProperty, Value = Dock.Top });
            stylesObj.Add((IStyle)topBorderStyle);

            // Bottom placement docks the items border to the bottom.
            Style bottomBorderStyle = new Style { Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.PropertyEquals(Selectors.OfType((Selector)null, typeof(TabControl)), TabControl.TabStripPlacementProperty, Dock.Bottom)), typeof(Border)), "PART_ItemsPresenterBorder") };
            bottomBorderStyle.Setters.Add((ISetter)new Setter { Property = DockPanel.DockProperty, Value = Dock.Bottom });
            stylesObj.Add((IStyle)bottomBorderStyle);

            // Bottom placement puts the 4 units of padding on the bottom edge: (0,0,0,4).
            Style bottomPaddingStyle = new Style { Selector = Selectors.PropertyEquals(Selectors.OfType((Selector)null, typeof(TabControl)), TabControl.TabStripPlacementProperty, Dock.Bottom) };
            bottomPaddingStyle.Setters.Add((ISetter)new Setter { Property = TemplatedControl.PaddingProperty, Value = new Thickness(0.0, 0.0, 0.0, 4.0) });
            stylesObj.Add((IStyle)bottomPaddingStyle);

            // Left placement docks the items border to the left.
            Style leftBorderStyle = new Style { Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.PropertyEquals(Selectors.OfType((Selector)null, typeof(TabControl)), TabControl.TabStripPlacementProperty, Dock.Left)), typeof(Border)), "PART_ItemsPresenterBorder") };
            leftBorderStyle.Setters.Add((ISetter)new Setter { Property = DockPanel.DockProperty, Value = Dock.Left });
            stylesObj.Add((IStyle)leftBorderStyle);

            // Child selector: only a WrapPanel that is a direct child of the left-placed items
            // border. It is turned vertical so the headers stack down the side instead of running
            // across.
            Style leftWrapPanelStyle = new Style { Selector = Selectors.OfType(Selectors.Child(Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.PropertyEquals(Selectors.OfType((Selector)null, typeof(TabControl)), TabControl.TabStripPlacementProperty, Dock.Left)), typeof(Border)), "PART_ItemsPresenterBorder")), typeof(WrapPanel)) };
            leftWrapPanelStyle.Setters.Add((ISetter)new Setter { Property = WrapPanel.OrientationProperty, Value = Orientation.Vertical });
            stylesObj.Add((IStyle)leftWrapPanelStyle);

            // Left placement pads the left edge by 4: (4,0,0,0).
            Style leftPaddingStyle = new Style { Selector = Selectors.PropertyEquals(Selectors.OfType((Selector)null, typeof(TabControl)), TabControl.TabStripPlacementProperty, Dock.Left) };
            leftPaddingStyle.Setters.Add((ISetter)new Setter { Property = TemplatedControl.PaddingProperty, Value = new Thickness(4.0, 0.0, 0.0, 0.0) });
            stylesObj.Add((IStyle)leftPaddingStyle);

            // Right placement docks the items border to the right.
            Style rightBorderStyle = new Style { Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.PropertyEquals(Selectors.OfType((Selector)null, typeof(TabControl)), TabControl.TabStripPlacementProperty, Dock.Right)), typeof(Border)), "PART_ItemsPresenterBorder") };
            rightBorderStyle.Setters.Add((ISetter)new Setter { Property = DockPanel.DockProperty, Value = Dock.Right });
            stylesObj.Add((IStyle)rightBorderStyle);

            // Same vertical WrapPanel rule as the left case, for a right-placed strip.
            Style rightWrapPanelStyle = new Style { Selector = Selectors.OfType(Selectors.Child(Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.PropertyEquals(Selectors.OfType((Selector)null, typeof(TabControl)), TabControl.TabStripPlacementProperty, Dock.Right)), typeof(Border)), "PART_ItemsPresenterBorder")), typeof(WrapPanel)) };
            rightWrapPanelStyle.Setters.Add((ISetter)new Setter { Property = WrapPanel.OrientationProperty, Value = Orientation.Vertical });
            stylesObj.Add((IStyle)rightWrapPanelStyle);

            // Right placement pads the right edge by 4: (0,0,4,0).
            Style rightPaddingStyle = new Style { Selector = Selectors.PropertyEquals(Selectors.OfType((Selector)null, typeof(TabControl)), TabControl.TabStripPlacementProperty, Dock.Right) };
            rightPaddingStyle.Setters.Add((ISetter)new Setter { Property = TemplatedControl.PaddingProperty, Value = new Thickness(0.0, 0.0, 4.0, 0.0) });
            stylesObj.Add((IStyle)rightPaddingStyle);

            // Descendant selector: every TabItem anywhere below an itemsLeft TabControl gets a
            // 1-unit bottom margin, separating vertically stacked items.
            Style itemsLeftTabItemStyle = new Style { Selector = Selectors.OfType(Selectors.Descendant(Selectors.Class(Selectors.OfType((Selector)null, typeof(TabControl)), "itemsLeft")), typeof(TabItem)) };
            itemsLeftTabItemStyle.Setters.Add((ISetter)new Setter { Property = Layoutable.MarginProperty, Value = new Thickness(0.0, 0.0, 0.0, 1.0) });
            stylesObj.Add((IStyle)itemsLeftTabItemStyle);

            // General TabItem rule: background, margin, padding, font size, foreground and
            // template. Setters whose values come from markup extensions are pushed as parents
            // while the value is produced.
            Style tabItemStyle = new Style();
            xamlIlContext.PushParent(tabItemStyle);
            tabItemStyle.Selector = Selectors.OfType((Selector)null, typeof(TabItem));
            Setter backgroundSetter = new Setter();
            xamlIlContext.PushParent(backgroundSetter);
            backgroundSetter.Property = TemplatedControl.BackgroundProperty;
            // DynamicResourceExtension yields a binding rather than a brush, so the Background
            // updates if ThemeBackgroundLowBrush is replaced at runtime.
            DynamicResourceExtension backgroundResource = new DynamicResourceExtension("ThemeBackgroundLowBrush");
            // The target-property value from XamlIlHelpers.bfm is set only for the ProvideValue
            // call and cleared right after, so a later extension cannot pick up a stale target.
            xamlIlContext.ProvideTargetProperty = XamlIlHelpers.bfm();
            IBinding backgroundBinding = backgroundResource.ProvideValue(xamlIlContext);
            xamlIlContext.ProvideTargetProperty = null;
            backgroundSetter.Value = backgroundBinding;
            xamlIlContext.PopParent();
            tabItemStyle.Setters.Add((ISetter)backgroundSetter);
            // A 1-unit right margin separates horizontally laid out items. Padding 8 left/right
            // and 12 top/bottom sets the header size.
            tabItemStyle.Setters.Add((ISetter)new Setter { Property = Layoutable.MarginProperty, Value = new Thickness(0.0, 0.0, 1.0, 0.0) });
            tabItemStyle.Setters.Add((ISetter)new Setter { Property = TemplatedControl.PaddingProperty, Value = new Thickness(8.0, 12.0, 8.0, 12.0) });
            Setter fontSizeSetter = new Setter();
            xamlIlContext.PushParent(fontSizeSetter);
            fontSizeSetter.Property = TemplatedControl.FontSizeProperty;
            // Font size is also a dynamic resource, keyed FontSizeNormal, following the same
            // set-target, provide, clear-target sequence.
            DynamicResourceExtension fontSizeResource = new DynamicResourceExtension("FontSizeNormal");
            xamlIlContext.ProvideTargetProperty = XamlIlHelpers.bfm();
            IBinding fontSizeBinding = fontSizeResource.ProvideValue(xamlIlContext);
            xamlIlContext.ProvideTargetProperty = null;
            fontSizeSetter.Value = fontSizeBinding;
            xamlIlContext.PopParent();
            tabItemStyle.Setters.Add((ISetter)fontSizeSetter);
            Setter foregroundSetter = new Setter();
            xamlIlContext.PushParent(foregroundSetter);
            foregroundSetter.Property = TemplatedControl.ForegroundProperty;
            // Foreground binds to ThemeForegroundBrush the same way.
            DynamicResourceExtension foregroundResource = new DynamicResourceExtension("ThemeForegroundBrush");
            xamlIlContext.ProvideTargetProperty = XamlIlHelpers.bfm();
            IBinding foregroundBinding = foregroundResource.ProvideValue(xamlIlContext);
            xamlIlContext.ProvideTargetProperty = null;
            foregroundSetter.Value = foregroundBinding;
            xamlIlContext.PopParent();
            tabItemStyle.Setters.Add((ISetter)foregroundSetter);
            Setter tabItemTemplateSetter = new Setter();
            xamlIlContext.PushParent(tabItemTemplateSetter);
            tabItemTemplateSetter.Property = TemplatedControl.TemplateProperty;
            ControlTemplate tabItemTemplate = new ControlTemplate();
            xamlIlContext.PushParent(tabItemTemplate);
            // The TabItem template body is deferred like the TabControl one, built by
            // XamlClosure_29.Build each time the template is applied.
            tabItemTemplate.Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(
                new Func<IServiceProvider, object>(XamlClosure_29.Build),
                xamlIlContext);
            xamlIlContext.PopParent();
            tabItemTemplateSetter.Value = tabItemTemplate;
            xamlIlContext.PopParent();
            tabItemStyle.Setters.Add((ISetter)tabItemTemplateSetter);
            xamlIlContext.PopParent();
            stylesObj.Add((IStyle)tabItemStyle);

            // State rules target the ContentPresenter named PART_ContentPresenter inside a TabItem
            // template. Colon-prefixed class names are pseudo-classes the control sets itself,
            // here :pointerover while the pointer is over it.
            Style pointerOverStyle = new Style();
            xamlIlContext.PushParent(pointerOverStyle);
            pointerOverStyle.Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.OfType((Selector)null, typeof(TabItem)), ":pointerover")), typeof(ContentPresenter)), "PART_ContentPresenter");
            Setter pointerOverBackgroundSetter = new Setter();
            xamlIlContext.PushParent(pointerOverBackgroundSetter);
            pointerOverBackgroundSetter.Property = ContentPresenter.BackgroundProperty;
            // Hover background binds to ThemeControlHighlightMidBrush.
            DynamicResourceExtension pointerOverResource = new DynamicResourceExtension("ThemeControlHighlightMidBrush");
            xamlIlContext.ProvideTargetProperty = XamlIlHelpers.bfm();
            IBinding pointerOverBinding = pointerOverResource.ProvideValue(xamlIlContext);
            xamlIlContext.ProvideTargetProperty = null;
            pointerOverBackgroundSetter.Value = pointerOverBinding;
            xamlIlContext.PopParent();
            pointerOverStyle.Setters.Add((ISetter)pointerOverBackgroundSetter);
            xamlIlContext.PopParent();
            stylesObj.Add((IStyle)pointerOverStyle);

            Style selectedStyle = new Style();
            xamlIlContext.PushParent(selectedStyle);
            // The :selected pseudo-class gives the presenter the ThemeAccentBrush3 background.
            selectedStyle.Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.OfType((Selector)null, typeof(TabItem)), ":selected")), typeof(ContentPresenter)), "PART_ContentPresenter");
            Setter selectedBackgroundSetter = new Setter();
            xamlIlContext.PushParent(selectedBackgroundSetter);
            selectedBackgroundSetter.Property = ContentPresenter.BackgroundProperty;
            DynamicResourceExtension selectedResource = new DynamicResourceExtension("ThemeAccentBrush3");
            xamlIlContext.ProvideTargetProperty = XamlIlHelpers.bfm();
            IBinding selectedBinding = selectedResource.ProvideValue(xamlIlContext);
            xamlIlContext.ProvideTargetProperty = null;
            selectedBackgroundSetter.Value = selectedBinding;
            xamlIlContext.PopParent();
            selectedStyle.Setters.Add((ISetter)selectedBackgroundSetter);
            xamlIlContext.PopParent();
            stylesObj.Add((IStyle)selectedStyle);

            Style selectedFocusStyle = new Style();
            xamlIlContext.PushParent(selectedFocusStyle);
            // Chained Class selectors require both :selected and :focus. The brush is the same
            // ThemeAccentBrush3, so focus alone does not change a selected item's look.
            selectedFocusStyle.Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Class(Selectors.OfType((Selector)null, typeof(TabItem)), ":selected"), ":focus")), typeof(ContentPresenter)), "PART_ContentPresenter");
            Setter selectedFocusBackgroundSetter = new Setter();
            xamlIlContext.PushParent(selectedFocusBackgroundSetter);
            selectedFocusBackgroundSetter.Property = ContentPresenter.BackgroundProperty;
            DynamicResourceExtension selectedFocusResource = new DynamicResourceExtension("ThemeAccentBrush3");
            xamlIlContext.ProvideTargetProperty = XamlIlHelpers.bfm();
            IBinding selectedFocusBinding = selectedFocusResource.ProvideValue(xamlIlContext);
            xamlIlContext.ProvideTargetProperty = null;
            selectedFocusBackgroundSetter.Value = selectedFocusBinding;
            xamlIlContext.PopParent();
            selectedFocusStyle.Setters.Add((ISetter)selectedFocusBackgroundSetter);
            xamlIlContext.PopParent();
            stylesObj.Add((IStyle)selectedFocusStyle);

            Style selectedPointerOverStyle = new Style();
            xamlIlContext.PushParent(selectedPointerOverStyle);
            // Selected and hovered: this rule sets a foreground and a darker accent background on
            // the presenter.
            selectedPointerOverStyle.Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Class(Selectors.OfType((Selector)null, typeof(TabItem)), ":selected"), ":pointerover")), typeof(ContentPresenter)), "PART_ContentPresenter");
            Setter selectedPointerOverForegroundSetter = new Setter();
            xamlIlContext.PushParent(selectedPointerOverForegroundSetter);
            selectedPointerOverForegroundSetter.Property = TextBlock.ForegroundProperty;
            // BrushConverter parses the named color White with invariant culture into a fixed
            // brush. Unlike the dynamic resources, it does not change with the theme.
            selectedPointerOverForegroundSetter.Value = (IBrush)new BrushConverter().ConvertFrom((ITypeDescriptorContext)xamlIlContext, CultureInfo.InvariantCulture, "White");
            xamlIlContext.PopParent();
            selectedPointerOverStyle.Setters.Add((ISetter)selectedPointerOverForegroundSetter);
            Setter selectedPointerOverBackgroundSetter = new Setter();
            xamlIlContext.PushParent(selectedPointerOverBackgroundSetter);
            selectedPointerOverBackgroundSetter.Property = ContentPresenter.BackgroundProperty;
            // The background switches to ThemeAccentBrush2 while a selected item is hovered.
            DynamicResourceExtension selectedPointerOverResource = new DynamicResourceExtension("ThemeAccentBrush2");
            xamlIlContext.ProvideTargetProperty = XamlIlHelpers.bfm();
            IBinding selectedPointerOverBinding = selectedPointerOverResource.ProvideValue(xamlIlContext);
            xamlIlContext.ProvideTargetProperty = null;
            selectedPointerOverBackgroundSetter.Value = selectedPointerOverBinding;
            xamlIlContext.PopParent();
            selectedPointerOverStyle.Setters.Add((ISetter)selectedPointerOverBackgroundSetter);
            xamlIlContext.PopParent();
            stylesObj.Add((IStyle)selectedPointerOverStyle);

            Style selectedFocusPointerOverStyle = new Style();
            xamlIlContext.PushParent(selectedFocusPointerOverStyle);
            // Three chained pseudo-classes: selected, focused and hovered together. It repeats the
            // white foreground and ThemeAccentBrush2 background of the previous rule.
            selectedFocusPointerOverStyle.Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Class(Selectors.Class(Selectors.OfType((Selector)null, typeof(TabItem)), ":selected"), ":focus"), ":pointerover")), typeof(ContentPresenter)), "PART_ContentPresenter");
            Setter selectedFocusPointerOverForegroundSetter = new Setter();
            xamlIlContext.PushParent(selectedFocusPointerOverForegroundSetter);
            selectedFocusPointerOverForegroundSetter.Property = TextBlock.ForegroundProperty;
            selectedFocusPointerOverForegroundSetter.Value = (IBrush)new BrushConverter().ConvertFrom((ITypeDescriptorContext)xamlIlContext, CultureInfo.InvariantCulture, "White");
            xamlIlContext.PopParent();
            selectedFocusPointerOverStyle.Setters.Add((ISetter)selectedFocusPointerOverForegroundSetter);
            Setter selectedFocusPointerOverBackgroundSetter = new Setter();
            xamlIlContext.PushParent(selectedFocusPointerOverBackgroundSetter);
            selectedFocusPointerOverBackgroundSetter.Property = ContentPresenter.BackgroundProperty;
            DynamicResourceExtension selectedFocusPointerOverResource = new DynamicResourceExtension("ThemeAccentBrush2");
            xamlIlContext.ProvideTargetProperty = XamlIlHelpers.bfm();
            IBinding selectedFocusPointerOverBinding = selectedFocusPointerOverResource.ProvideValue(xamlIlContext);
            xamlIlContext.ProvideTargetProperty = null;
            selectedFocusPointerOverBackgroundSetter.Value = selectedFocusPointerOverBinding;
            xamlIlContext.PopParent();
            selectedFocusPointerOverStyle.Setters.Add((ISetter)selectedFocusPointerOverBackgroundSetter);
            xamlIlContext.PopParent();
            stylesObj.Add((IStyle)selectedFocusPointerOverStyle);

            // Hides the Border named PART_ContentPresenterBorder in every TabItem template by
            // default.
            Style contentBorderStyle = new Style { Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.OfType((Selector)null, typeof(TabItem))), typeof(Border)), "PART_ContentPresenterBorder") };
            contentBorderStyle.Setters.Add((ISetter)new Setter { Property = Visual.IsVisibleProperty, Value = false });
            stylesObj.Add((IStyle)contentBorderStyle);

            // Shows that border again only for a selected item. For example, with three items and
            // the second selected, only the second item's border is visible.
            Style selectedContentBorderStyle = new Style { Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.OfType((Selector)null, typeof(TabItem)), ":selected")), typeof(Border)), "PART_ContentPresenterBorder") };
            selectedContentBorderStyle.Setters.Add((ISetter)new Setter { Property = Visual.IsVisibleProperty, Value = true });
            stylesObj.Add((IStyle)selectedContentBorderStyle);

            // Pops the Styles root pushed at the start, leaving the parent stack empty.
            xamlIlContext.PopParent();
            // The name scope is attached only when the root is a StyledElement; otherwise this
            // step is skipped.
            if ((object)typedRoot is StyledElement styledElement)
                NameScope.SetNameScope(styledElement, xamlIlContext.AvaloniaNameScope);
            // Completing the name scope ends registration of names in it.
            xamlIlContext.AvaloniaNameScope.Complete();
        }
    }
}
