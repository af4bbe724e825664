/*
 * Registers views in a LightInject container under IViewFor<VM>, either as a concrete generic type
 * or as a runtime Type.
 */
using LightInject;
using ReactiveUI;
using System;

namespace Pelberia.Baseball.App.Extensions
{
    public static class ViewForRegistrationExtensions
    {
        public static void RegisterViewFor<VM, V>(this IServiceContainer container)
        where VM : class
        where V : class, IViewFor<VM>, new()
        {
            // The factory ignores its argument and calls V's parameterless constructor, which the
            // new() constraint guarantees.
            container.Register<IViewFor<VM>>(_ => new V());
        }
        public static void RegisterViewFor<VM>(this IServiceContainer container, Type viewType) 
            where VM : class
        {
            container.Register(typeof(IViewFor<VM>), viewType);
        }
    }
}
