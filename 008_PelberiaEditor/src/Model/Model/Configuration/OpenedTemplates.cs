/*
 * Describes an opened template by id, name, last open or modify time and tagging mode, plus
 * optional saved placements of its template and properties windows.
 */
using System;

namespace Pelberia.Editor.Model.Model.Configuration
{
    public record OpenedTemplateInfo(string TemplateId, string Name, DateTimeOffset OpenedOrModified, bool IsTaggingMode)
    {
        /// <summary>
        /// Redeclaring the positional parameters as get-set properties makes these members
        /// changeable after construction.
        /// </summary>
        public string TemplateId { get; set; } = TemplateId;

        public string Name { get; set; } = Name;

        public DateTimeOffset OpenedOrModified { get; set; } = OpenedOrModified;

        public bool IsTaggingMode { get; set; } = IsTaggingMode;

        public WindowPositionInfo? TemplateWindowPositionInfo { get; set; }

        public WindowPositionInfo? PropertiesWindowPositionInfo { get; set; }
    }

    public record WindowPositionInfo(int X, int Y, double Width, double Height, WindowPositionInfo.CommonWindowState State, double ContentScale)
    {
        public enum CommonWindowState
        {
            Normal,
            Minimized,
            Maximized,
            FullScreen
        }

        public int X { get; } = X;
        public int Y { get; } = Y;
        public double Width { get; } = Width;
        public double Height { get; } = Height;
        public CommonWindowState State { get; } = State;

        /// <summary>
        /// Unlike the get-only position, size and state above, ContentScale can be changed after
        /// construction.
        /// </summary>
        public double ContentScale { get; set; } = ContentScale;
    }

}
