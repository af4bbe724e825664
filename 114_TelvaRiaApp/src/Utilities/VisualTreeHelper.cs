/*
 * Extension methods on Avalonia visuals that search a visual and its visual descendants for the
 * first node of a given named type, optionally matching a name. The throwing variant wraps the
 * search and reports the type, and the name when one was given, if nothing matches.
 */
using Avalonia;
using Avalonia.VisualTree;

namespace TelvaRia.App.Utilities
{
    public static class VisualTreeHelper
    {
        public static TOut FindVisualNodeOrThrow<TOut>(this Visual visual, string name = null)
            where TOut : INamed
        {
            var result = FindVisualNode<TOut>(visual, name);
            if (result is null)
            {
                throw new InvalidOperationException(name is null
                    ? $"Cannot find control of type {typeof(TOut).Name}."
                    : $"Cannot find control of type {typeof(TOut).Name} with a name of '{name}'.");
            }

            return result;
        }

        public static TOut FindVisualNode<TOut>(this Visual visual, string name = null)
            where TOut : INamed
        {
            // The visual itself is included in the search, so it can be the match.
            var elements = visual.GetSelfAndVisualDescendants().OfType<TOut>();

            // A null name matches the first node of the type whatever its name; a non-null name
            // must match exactly, with case counted.
            return name is not null ? elements.FirstOrDefault(v => v.Name == name) : elements.FirstOrDefault();
        }
    }
}
