/*
 * Returns the first node of the requested type whose Name matches exactly, searching the starting
 * node and its logical descendants, or default when none matches.
 */
using System.Linq;
using Avalonia;
using Avalonia.LogicalTree;


namespace TelvaRia.App.Utilities
{
    public static class LogicalTreeHelper
    {
        public static TOut? FindLogicalNode<TOut>(this ILogical logical, string name) where TOut : INamed
        {
            return logical.GetSelfAndLogicalDescendants().OfType<TOut>()
                .FirstOrDefault(c => c.Name == name);
        }
    }
}
