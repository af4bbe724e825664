// Stand-in for LightInject.Annotation (not served on NuGet): [Inject] on a property or constructor
// parameter, and the container switches that make LightInject inject only what carries it.
using System.Reflection;

namespace LightInject
{
    /// <summary>Marks a property (or a constructor parameter) the container fills; the name picks a named service.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public sealed class InjectAttribute : Attribute
    {
        public InjectAttribute() { }

        public InjectAttribute(string serviceName) => ServiceName = serviceName;

        public string ServiceName { get; } = string.Empty;
    }

    public static class AnnotationContainerExtensions
    {
        /// <summary>Only properties marked [Inject] are filled.</summary>
        public static void EnableAnnotatedPropertyInjection(this ServiceContainer container)
        {
            container.PropertyDependencySelector = new AnnotatedPropertyDependencySelector(new PropertySelector());
        }

        /// <summary>Constructor parameters marked [Inject("name")] get the named service.</summary>
        public static void EnableAnnotatedConstructorInjection(this ServiceContainer container)
        {
            container.ConstructorDependencySelector = new AnnotatedConstructorDependencySelector();
        }
    }

    internal sealed class AnnotatedPropertyDependencySelector : PropertyDependencySelector
    {
        public AnnotatedPropertyDependencySelector(IPropertySelector propertySelector) : base(propertySelector) { }

        public override IEnumerable<PropertyDependency> Execute(Type type)
        {
            foreach (var property in PropertySelector.Execute(type))
            {
                var attribute = property.GetCustomAttribute<InjectAttribute>(true);
                if (attribute == null)
                {
                    continue;
                }

                yield return new PropertyDependency
                {
                    Property = property,
                    ServiceName = attribute.ServiceName,
                    ServiceType = property.PropertyType,
                    IsRequired = true
                };
            }
        }
    }

    internal sealed class AnnotatedConstructorDependencySelector : ConstructorDependencySelector
    {
        public override IEnumerable<ConstructorDependency> Execute(ConstructorInfo constructor)
        {
            foreach (var dependency in base.Execute(constructor))
            {
                var attribute = dependency.Parameter.GetCustomAttribute<InjectAttribute>(true);
                if (attribute != null)
                {
                    dependency.ServiceName = attribute.ServiceName;
                }

                yield return dependency;
            }
        }
    }
}
