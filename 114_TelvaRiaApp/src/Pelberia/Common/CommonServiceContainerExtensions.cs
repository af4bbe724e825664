/*
 * Registers the message box services with LightInject: a transient view model factory, one shared
 * IMessageBoxService, and IMessageBoxServiceInternal resolved by casting that same instance.
 */
using LightInject;

namespace Pelberia.Common;

public static class CommonServiceContainerExtensions
{
    public static IServiceRegistry RegisterMessageBoxService(this ServiceContainer container)
    {
        container.Register<IMessageBoxViewModelFactory, MessageBoxViewModelFactory>();
        container.RegisterSingleton<IMessageBoxService, MessageBoxService>();
        container.Register<IMessageBoxServiceInternal>(f => (IMessageBoxServiceInternal)f.GetInstance<IMessageBoxService>());
        return container;
    }
}
