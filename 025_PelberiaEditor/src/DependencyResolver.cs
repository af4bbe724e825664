/*
 * Holds one static, replaceable container through which code resolves services or creates
 * instances; Get and CreateInstance need Container to be set first.
 */
using System;
using Pelberia.Editor.Infrastructure.Composition;

namespace Pelberia.Editor
{
    public static class DependencyResolver
    {
        public static IDependencyInjectionContainer Container { get; set; }

        public static object Get(Type type) => Container.GetService(type);
        public static T Get<T>() => Container.GetService<T>();
        /// <summary>
        /// Yields default when Container is null or disposed, instead of calling into it.
        /// </summary>
        public static T TryGet<T>() => Container?.IsDisposed != false ? default : Container.GetService<T>();
        public static T CreateInstance<T>(params object[] args) => Container.CreateInstance<T>(args);
    }
}
