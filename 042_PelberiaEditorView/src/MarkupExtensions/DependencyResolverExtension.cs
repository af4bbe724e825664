/*
 * Lets XAML obtain an object from the dependency resolver by type instead of constructing it. The
 * type comes from the constructor argument or the TypeToConstruct property, and ProvideValue
 * passes it to DependencyResolver.Get when the markup is evaluated.
 */
using Avalonia.Markup.Xaml;
using System;

namespace Pelberia.Editor.View.MarkupExtensions
{
    /// <summary>
    ///     A markup extension that resolves the instance to construct from a dependency injection container
    /// </summary>
    /// <example>
    ///     <x:Static
    ///         xmlns:markupExtensions="clr-namespace:Synergy.Editor.View.MarkupExtensions" Member="{markupExtensions:DependencyResolverExtension {x:Type UserNotificationBannerSettings}}"
    /// </example>
    public class DependencyResolverExtension : MarkupExtension
    {
        public DependencyResolverExtension()
        {
        }

        public DependencyResolverExtension(Type typeToConstruct)
        {
            TypeToConstruct = typeToConstruct;
        }

        public Type TypeToConstruct
        {
            get => _typeToConstruct;
            set
            {
                if (value != _typeToConstruct)
                {
                    _typeToConstruct = value;
                }
            }
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // A null type, whether left by the parameterless constructor or set explicitly, is
            // rejected here at evaluation time rather than in the setter.
            if (null == _typeToConstruct)
            {
                throw new InvalidOperationException("The TypeToConstruct must be specified.");
            }

            return DependencyResolver.Get(_typeToConstruct);
        }

        private Type _typeToConstruct;
    }
}
