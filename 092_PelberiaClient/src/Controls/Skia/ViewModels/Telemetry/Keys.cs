/*
 * Groups telemetry key strings: property names attached to events, and dotted activity names for
 * creating, deleting and duplicating canvas shapes.
 */
using Splat;

namespace Pelberia.Client.Controls.Skia.ViewModels.Telemetry;

public static class Keys
{
    public static class Properties
    {
        /// <summary>
        /// These are static readonly fields rather than const, so referencing code reads the value
        /// at run time instead of a compiled-in copy.
        /// </summary>
        public static readonly string Description = "event.description";
        public static readonly string Feature = "event.feature";
        public static readonly string ItemsCount = "items.count";
    }

    public static class Activities
    {
        public static class Canvas
        {
            public static class Shapes
            {
                public static readonly string Create = "canvas.shapes.create";
                public static readonly string Delete = "canvas.shapes.delete";
                public static readonly string Duplicate = "canvas.shapes.duplicate";
            }
        }
    }
}
