/*
 * Describes an editor column: its path, display name, value type name and whether sorting and
 * filtering are allowed, all fixed at construction.
 */
using System;
namespace LanvaLix.Editor
{
    public class EditorColumnConfiguration
    {
        public string Path { get; }
        public string DisplayName { get; }
        public string Type { get; }
        public bool CanSort { get; }
        public bool CanFilter { get; }

        public EditorColumnConfiguration(string path, string displayName, string type = default, bool canSort = default, bool canFilter = default)
        {
            Path = path;
            DisplayName = displayName;
            // A null type falls back to the full name of string, "System.String", so Type is never
            // null.
            Type = type ?? typeof(string).FullName;
            CanSort = canSort;
            CanFilter = canFilter;
        }
    }
}
