/*
 * When the entry assembly's target framework name starts with ".netframework", wraps the windowing
 * subsystem initializer. After the original initializer runs, the wrapper binds a
 * DefaultRenderTimer constructed with 65 as the render timer. Other targets leave the builder
 * untouched.
 */
using System.Reflection;
using System.Runtime.Versioning;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Rendering;

namespace Pelberia.Controls
{
    public static class RenderingHack
    {
        public static AppBuilder Use60FpsRendererHackForDotnetFramework47plus(this AppBuilder builder)
        {
            var target = Assembly.GetEntryAssembly().GetCustomAttribute<TargetFrameworkAttribute>().FrameworkName?.ToLowerInvariant() ?? "";
            if (target.StartsWith(".netframework"))
            {
                var init = builder.WindowingSubsystemInitializer;
                builder.UseWindowingSubsystem(() =>
                {
                    // The original initializer runs first, so this binding replaces any render
                    // timer it registered.
                    init();
                    AvaloniaLocator.CurrentMutable.Bind<IRenderTimer>()
                        .ToConstant(new DefaultRenderTimer(65));
                });
            }

            return builder;
        }
    }
}
