/*
 * Gathers the given type and every non-interface type assignable to it by scanning each assembly
 * loaded in the current app domain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace BelvoTo.CSharpUtil.Reflection
{
    public static class ReflectionHelper
    {
        /// <summary>The type itself and every class and struct of the loaded assemblies that derives from it.</summary>
        public static Type[] GetSubClassesOf(Type type)
        {
            // The type itself comes first, so the result is never empty.
            var result = new List<Type> { type };
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    // An assembly whose types partly fail to load still gives the ones that
                    // loaded; the failed ones come back as null.
                    types = e.Types.Where(t => t != null).ToArray();
                }
                // Skipping the type itself keeps it from being listed twice.
                result.AddRange(types.Where(t => t != type && !t.IsInterface && type.IsAssignableFrom(t)));
            }
            return result.ToArray();
        }
    }
}
