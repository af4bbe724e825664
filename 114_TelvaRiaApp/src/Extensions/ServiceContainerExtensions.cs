/*
 * Registers views with a LightInject container under IViewFor<TViewModel>, either through a
 * factory that calls new TView() or by mapping to a view type that the container constructs.
 */
using LightInject;
using ReactiveUI;

namespace TelvaRia.App.Extensions;

public static class ServiceContainerExtensions
{
    public static void RegisterViewFor<TViewModel, TView>(this IServiceContainer container)
        where TViewModel : class
        where TView : class, IViewFor<TViewModel>, new()
    {
        container.Register<IViewFor<TViewModel>>(_ => new TView());
    }
    
    public static void RegisterViewFor<TViewModel>(this IServiceContainer container, Type viewType) where TViewModel : class
    {
        container.Register(typeof(IViewFor<TViewModel>), viewType);
    }
}
