/*
 * Creates the value converters and the data template declared in the SelectTagDefinitionsDialog
 * markup, each through a static factory that takes a service provider. Every factory first calls
 * CreateContext, which builds a context for the dialog's markup resource and attaches the dialog
 * as root object when the provider supplies one. Build_10 keeps the converter it builds on the
 * context's parent stack while it resolves two static resources, then pops it. Build_11 does the
 * same for a data template whose content is produced later by a deferred factory.
 */
namespace Pelberia.Editor.View.Dialogs;

public partial class SelectTagDefinitionsDialog : DialogBase
{
    #pragma warning disable 1591

    #nullable disable

    /// <summary>
    /// Calls yk with just the dialog when yk is set; otherwise calls yl with the dialog and a new
    /// root service provider built from a null parent provider.
    /// </summary>
    private static void ym(SelectTagDefinitionsDialog b1) { if (yk != null) { yk(b1); return; } yl(Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.CreateRootServiceProviderV3(null), b1); }

    private partial class XamlClosure_47
    {
        public static object Build_1(System.IServiceProvider p)
        {
            var lookupHelper149 = CreateContext(p);
            return new Pelberia.Themes.Avalonia.ValueConverters.StringToDynamicResourceConverter{};
        }
        
        public static CompiledAvaloniaXaml.XamlIlContext.Context<SelectTagDefinitionsDialog> CreateContext(System.IServiceProvider p)
        {
            var context = new CompiledAvaloniaXaml.XamlIlContext.Context<SelectTagDefinitionsDialog>(p, new object[] {(object)(CompiledAvaloniaXaml.gv.iv.Singleton)}, "avares://Pelberia/042_PelberiaEditorView/src/Dialogs/SelectTagDefinitionsDialog.axaml");
            // With a null provider the context is still returned, but its root object stays unset.
            if (p != null)
            {
                var rootProvider = p.GetService(typeof(Avalonia.Markup.Xaml.IRootObjectProvider));
                if (rootProvider != null)
                {
                    var rootFi = ((Avalonia.Markup.Xaml.IRootObjectProvider)rootProvider).RootObject;
                    // This cast throws InvalidCastException if the provider's root object is some
                    // other type than SelectTagDefinitionsDialog.
                    context.RootObject = (SelectTagDefinitionsDialog)rootFi;
                }
            }
            return context;
        }
        
        public static object Build_2(System.IServiceProvider p)
        {
            var lookupHelper41 = CreateContext(p);
            return new Pelberia.Editor.View.ValueConverters.SelectionDialogTagDefinitionMarginByLevelConverter{};
        }
        
        public static object Build_3(System.IServiceProvider p)
        {
            var lookupHelper43 = CreateContext(p);
            return new Pelberia.Editor.View.ValueConverters.SelectionDialogItemDisplayNameConverter{};
        }
        
        public static object Build_4(System.IServiceProvider p)
        {
            var lookupHelper45 = CreateContext(p);
            return new Pelberia.Editor.View.ValueConverters.SelectionDialogItemFontStyleConverter{};
        }
        
        public static object Build_5(System.IServiceProvider p)
        {
            var lookupHelper47 = CreateContext(p);
            return new Pelberia.Editor.View.ValueConverters.SelectionDialogItemIsSelectedConverter{};
        }
        
        public static object Build_6(System.IServiceProvider p)
        {
            var lookupHelper49 = CreateContext(p);
            // False maps to Italic and true maps to Normal, so a false input shows slanted text.
            return new Pelberia.Themes.Avalonia.ValueConverters.BoolToFontStyleConverter{FalseValue = Avalonia.Media.FontStyle.Italic, TrueValue = Avalonia.Media.FontStyle.Normal};
        }
        
        public static object Build_7(System.IServiceProvider p)
        {
            var lookupHelper51 = CreateContext(p);
            return new Pelberia.Client.Controls.Avalonia.Converters.NotMatchingObjectToBoolConverter{};
        }
        
        public static object Build_8(System.IServiceProvider p)
        {
            var lookupHelper53 = CreateContext(p);
            return new Pelberia.Editor.View.Infrastructure.ValueConverters.CommonToAvaloniaSelectionModeConverter{};
        }
        
        public static object Build_9(System.IServiceProvider p)
        {
            var lookupHelper55 = CreateContext(p);
            return new Pelberia.Themes.Avalonia.ValueConverters.ValueGreaterThanParameterToBoolConverter{};
        }
        
        public static object Build_10(System.IServiceProvider p)
        {
            var context = CreateContext(p);
            var bDef = new Pelberia.Themes.Avalonia.ValueConverters.BoolToValueConverter<Avalonia.Media.IBrush>{};
            // bDef stays the current parent while both static resources below resolve. PopParent
            // before returning keeps the parent stack balanced for the next factory that shares a
            // context.
            context.PushParent(bDef);
            var falseResource = new Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("P9T2");
            // The target property is set only around each ProvideValue call and cleared right
            // after, so it cannot carry over into a later lookup.
            context.ProvideTargetProperty = CompiledAvaloniaXaml.XamlIlHelpers.epd();
            var vB = falseResource.ProvideValue(context);
            context.ProvideTargetProperty = null;
            // This cast throws if the resource found for the key is not an IBrush.
            bDef.FalseValue = (Avalonia.Media.IBrush)(vB);
            var trueResource = new Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("P9T1");
            context.ProvideTargetProperty = CompiledAvaloniaXaml.XamlIlHelpers.epg();
            var vD = trueResource.ProvideValue(context);
            context.ProvideTargetProperty = null;
            bDef.TrueValue = (Avalonia.Media.IBrush)(vD);
            context.PopParent();
            return bDef;
        }
        
        public static unsafe object Build_11(System.IServiceProvider p)
        {
            var context = CreateContext(p);
            var defPtr = new Avalonia.Markup.Xaml.Templates.DataTemplate{};
            var def=defPtr;
            // The template is pushed as parent for the same reason as in Build_10, and it is
            // popped before it is returned.
            context.PushParent(def);
            // Limits the template to SelectionTabResultGroup items.
            def.DataType = typeof(Pelberia.Editor.ViewModel.Dialogs.SelectionTabResultGroup);
            // The content is not built here. A pointer to Build_12 is wrapped together with this
            // context and handed to the runtime helper, which invokes it later to create the
            // control.
            def.Content = (object)(Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Avalonia.Controls.Control>((nint)(delegate*<System.IServiceProvider, object>)&Build_12, context));
            context.PopParent();
            return def;
        }
    }

#nullable restore

    #pragma warning restore 1591
}
