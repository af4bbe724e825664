/*
 * Typed GetService that yields null when the service is missing or is not a T.
 */
using System;

namespace Avalonia.Markup.Xaml.MarkupExtensions
{
    internal static class ServiceProviderExtensions
    {
        public static T GetService<T>(this IServiceProvider ctx) where T : class
        {
            return ctx.GetService(typeof(T)) as T;
        }
    }
}
