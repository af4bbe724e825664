/*
 * Builds a style set that gives three stat button cell types their control templates. bkk fills a
 * caller-supplied Styles, and bkl creates a new one and fills it. Each style matches one cell
 * class and sets a template whose visual tree is built later from a closure. The three templates
 * share one context, which keeps the service provider and the root object.
 */
namespace CompiledAvaloniaXaml
{
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    internal partial class fc
    {
        /// <summary>
        /// Adds styles in a fixed order: default cell, shot type cell, then shot distance cell.
        /// Calling it twice on the same Styles adds duplicate entries.
        /// </summary>
        static public void bkk(global::System.IServiceProvider serviceProvider, global::Avalonia.Styling.Styles styles)
        {
            // The deferred template builders capture this context, so it must exist before any
            // template is created.
            XamlIlContext.Context<global::Avalonia.Styling.Styles> context = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(serviceProvider, new object[] {ft.Singleton}, "avares://Pelberia/114_TelvaRiaApp/src/Styles/Controls/StatButtonCell.xaml");
            context.RootObject = styles;
            context.IntermediateRoot = styles;

            // OfType matches the exact cell type only, so a subclass of DefaultStatButtonCell does
            // not pick up this template.
            global::Avalonia.Styling.Style defaultCellStyle = new global::Avalonia.Styling.Style(){Selector = global::Avalonia.Styling.Selectors.OfType(null, typeof(global::TelvaRia.App.Views.Shared.DefaultStatButtonCell))};
            // The content is a factory rather than a built tree. Build runs each time the template
            // is applied, so every cell instance gets its own controls.
            defaultCellStyle.Setters.Add(new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty, new global::Avalonia.Markup.Xaml.Templates.ControlTemplate(){Content = 
#pragma warning disable CS0618
                global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(XamlClosure_25.Build, context)
#pragma warning restore CS0618
            }));
            styles.Add(defaultCellStyle);

            global::Avalonia.Styling.Style shotTypeCellStyle = new global::Avalonia.Styling.Style(){Selector = global::Avalonia.Styling.Selectors.OfType(null, typeof(global::TelvaRia.App.Views.Shared.ShotTypeStatButtonCell))};
            shotTypeCellStyle.Setters.Add(new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty, new global::Avalonia.Markup.Xaml.Templates.ControlTemplate(){Content = 
#pragma warning disable CS0618
                global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(XamlClosure_26.Build, context)
#pragma warning restore CS0618
            }));
            styles.Add(shotTypeCellStyle);

            global::Avalonia.Styling.Style shotDistanceCellStyle = new global::Avalonia.Styling.Style(){Selector = global::Avalonia.Styling.Selectors.OfType(null, typeof(global::TelvaRia.App.Views.Shared.ShotDistanceStatButtonCell))};
            shotDistanceCellStyle.Setters.Add(new global::Avalonia.Styling.Setter(global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty, new global::Avalonia.Markup.Xaml.Templates.ControlTemplate(){Content = 
#pragma warning disable CS0618
                global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<global::Avalonia.Controls.Control>(XamlClosure_27.Build, context)
#pragma warning restore CS0618
            }));
            styles.Add(shotDistanceCellStyle);

            // The name scope is attached only when the root is a styled element, but it is
            // completed either way.
            if ((object)styles is global::Avalonia.StyledElement element)
            {
                global::Avalonia.Controls.NameScope.SetNameScope(element, context.AvaloniaNameScope);
            }

            // Completing the scope closes it to further name registrations.
            context.AvaloniaNameScope.Complete();
        }

        static public global::Avalonia.Styling.Styles bkl(global::System.IServiceProvider serviceProvider)
        {
            global::Avalonia.Styling.Styles styles = new global::Avalonia.Styling.Styles();
            // The new Styles is filled before it is returned, so callers never see it empty.
            bkk(serviceProvider, styles);
            return styles;
        }
    }
}
