/*
 * Obsolete alias of DynamicResourceExtension that only forwards the resource key to its base.
 */
using System;

namespace Avalonia.Markup.Xaml.MarkupExtensions
{
    [Obsolete("Use DynamicResource")]
    public class StyleResourceExtension : DynamicResourceExtension
    {
        public StyleResourceExtension()
        {
        }

        public StyleResourceExtension(string resourceKey) : base(resourceKey)
        {
        }
    }
}
