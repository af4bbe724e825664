/*
 * Obsolete markup extension that never yields a style: without a type resolver it returns null;
 * otherwise it resolves the type name and then throws.
 */
using System;

namespace Avalonia.Markup.Xaml.MarkupExtensions
{
    [Obsolete("use avares://")]
    public class StyleIncludeByTypeExtension : MarkupExtension
    {
        public StyleIncludeByTypeExtension()
        {
        }

        public StyleIncludeByTypeExtension(string type)
        {
            Type = type;
        }

        public string Type { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var resolver = serviceProvider.GetService<IXamlTypeResolver>();
            // Without a resolver, nothing is provided at all.
            if (resolver == null)
                return null;

            resolver.Resolve(Type);
            throw new NotSupportedException("use StyleInclude instead StyleIncludeByType!");
        }
    }
}
