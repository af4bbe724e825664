/*
 * A small dependency container that maps requested types to concrete types and builds them by
 * reflection. Every object that Resolve builds, or that is registered as an instance, is cached by
 * requested type, so each type resolves to one shared instance. ConstructObject calls back into
 * Resolve for each constructor parameter, so dependencies are built depth-first and share that
 * cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Pelberia.Client
{
    public class Container
    {
        /// <summary>
        /// A list rather than a dictionary, so one key can hold several implementations in
        /// registration order; array resolution uses all of them and single resolution uses only
        /// the first.
        /// </summary>
        private List<KeyValuePair<Type, Type>> typeMap = new List<KeyValuePair<Type, Type>>();
        /// <summary>
        /// Holds registered instances and cached results of Resolve alike, keyed by requested type.
        /// </summary>
        private Dictionary<Type, object> instanceMap = new Dictionary<Type, object>();

        public void Register<T>()
        {
            Register<T, T>();
        }

        public void Register<TypeToResolve, ResolvedType>()
            where ResolvedType : TypeToResolve
        {
            this.typeMap.Add(new KeyValuePair<Type, Type>(typeof(TypeToResolve), typeof(ResolvedType)));
        }

        public void Register(Type type)
        {
            this.Register(type, type);
        }

        /// <summary>
        /// Unlike the generic overload, nothing here checks that resolvedType is assignable to
        /// typeToResolve.
        /// </summary>
        public void Register(Type typeToResolve, Type resolvedType)
        {
            this.typeMap.Add(new KeyValuePair<Type, Type>(typeToResolve, resolvedType));
        }

        /// <summary>
        /// Throws for a type already present, including one whose instance an earlier Resolve
        /// cached.
        /// </summary>
        public void RegisterInstance(Type registrationType, object instance)
        {
            if (instanceMap.ContainsKey(registrationType))
            {
                throw new Exception(String.Format("Instance of type {0} already registered.", registrationType.FullName));
            }

            instanceMap.Add(registrationType, instance);
        }

        public void RegisterInstance<T>(T instance)
        {
            RegisterInstance(typeof(T), instance);
        }

        public T Resolve<T>()
        {
            return (T)this.Resolve(typeof(T));
        }

        public object Resolve(Type typeToResolve)
        {
            var name = typeToResolve.Name;

            if (instanceMap.ContainsKey(typeToResolve))
            {
                return instanceMap[typeToResolve];
            }

            // Example: after Register<IFoo, FooA>() and Register<IFoo, FooB>(), resolving IFoo[]
            // builds a new FooA and FooB in that order; with no registrations it yields an empty
            // array, which is still cached.
            if (typeToResolve.IsArray)
            {
                var elementType = typeToResolve.GetElementType();
                var resolvedTypes = typeMap.Where(x => x.Key == elementType).Select(x => x.Value).ToList();
                var instances = Array.CreateInstance(elementType, resolvedTypes.Count);

                for (int i = 0; i < resolvedTypes.Count; i++)
                {                    
                    var instance = ConstructObject(resolvedTypes[i]);
                    instances.SetValue(instance, i);
                }

                instanceMap.Add(typeToResolve, instances);

                return instances;
            }
            else if (typeMap.All(x => x.Key != typeToResolve))
            {
                // An unregistered type yields null rather than an exception, so a constructor
                // parameter of such a type receives null.
                return null;
            }

            Type resolvedType = typeMap.FirstOrDefault(x => x.Key == typeToResolve).Value;
            object resolvedInstance = ConstructObject(resolvedType);

            instanceMap.Add(typeToResolve, resolvedInstance);

            return resolvedInstance;
        }

        /// <summary>
        /// An array type counts only once it has been resolved, even though Resolve can build it
        /// from element registrations.
        /// </summary>
        public bool IsRegistered(Type type)
        {
            return this.instanceMap.ContainsKey(type) || this.typeMap.Any(p => p.Key.Equals(type));
        }

        private object ConstructObject(Type resolvedType)
        {
            // Takes the public declared constructor with the most parameters; First throws if
            // there is no public one.
            var constructor = resolvedType.GetTypeInfo().DeclaredConstructors.Where(x => x.IsPublic).OrderByDescending(c => c.GetParameters().Length).First();
            var parameters = constructor.GetParameters().ToList();
            var resolvedParameters = new List<object>();

            foreach (var parameter in parameters)
            {
                var parameterType = parameter.ParameterType;
                var resolvedParameter = Resolve(parameterType);
                resolvedParameters.Add(resolvedParameter);
            }

            return constructor.Invoke(resolvedParameters.ToArray());
        }
    }
}
