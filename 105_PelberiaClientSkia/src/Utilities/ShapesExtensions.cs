using SkiaSharp;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Pelberia.Client.Skia.Utilities
{
    /// <summary>
    /// Extension helpers that combine bounds across several shapes and classify shapes by type.
    /// </summary>
    public static class ShapesExtensions
    {
        /// <summary>
        /// Calculates the overall bounding box for a collection of shapes if they were moved by a specified distance.
        /// </summary>
        /// <param name="shapes">The collection of shapes to evaluate. Each shape must implement <see cref="IDraggableShape"/>. Can be null or
        /// empty.</param>
        /// <param name="distance">The distance, in points, by which each shape would be moved before calculating the combined bounding box.</param>
        /// <returns>An <see cref="SKRect"/> that represents the smallest rectangle containing all moved shapes. Returns an empty
        /// rectangle if the collection is null or contains no shapes.</returns>
        public static SKRect GetOverallBoundingBoxIfMoved(this IEnumerable<IDraggableShape> shapes, SKPoint distance)
        {
            // Copying to a list enumerates the source once, so a lazy sequence is not run again
            // for First and the loop.
            var shapesList = shapes?.ToList();
            if (shapesList == null || !shapesList.Any())
            {
                // Null and empty input both give SKRect.Empty, which is all zeros.
                return SKRect.Empty;
            }

            // The seed is offset by the same distance, so the unmoved position never widens the
            // result. The first shape is visited again in the loop, which leaves the min/max
            // unchanged.
            var overallBounds = shapesList.First().GetBoundingBox();
            // A box of (0,0,10,10) with distance (5,-3) becomes (5,-3,15,7).
            overallBounds.Offset(distance);

            foreach (var shape in shapesList)
            {
                var shapeBounds = shape.GetBoundingBox();
                shapeBounds.Offset(distance);

                // Each edge is taken on its own, so the result can join edges that come from
                // different shapes.
                overallBounds.Left = Math.Min(shapeBounds.Left, overallBounds.Left);
                overallBounds.Right = Math.Max(shapeBounds.Right, overallBounds.Right);
                overallBounds.Top = Math.Min(shapeBounds.Top, overallBounds.Top);
                overallBounds.Bottom = Math.Max(shapeBounds.Bottom, overallBounds.Bottom);
            }

            return overallBounds;
        }

        /// <summary>
        /// Calculates the bounding box that encompasses all shapes in the specified collection.
        /// </summary>
        /// <remarks>If the collection is null or empty, the method returns an empty rectangle. Each
        /// shape's bounding box is computed, and the overall bounding box is the smallest rectangle that contains all
        /// individual bounding boxes.</remarks>
        /// <param name="shapes">A collection of <see cref="IResizableShape"/> objects for which to compute the overall bounding box. Can be null
        /// or empty.</param>
        /// <returns>An <see cref="SKRect"/> representing the smallest rectangle that contains all shapes in <paramref
        /// name="shapes"/>. Returns an empty rectangle if <paramref name="shapes"/> is null or contains no shapes.</returns>
        public static SKRect GetOverallBoundingBox(this IEnumerable<IResizableShape> shapes)
        {
            var shapesList = shapes?.ToList();
            if (shapesList == null || shapesList.Count == 0)
            {
                return SKRect.Empty;
            }

            // Initialize overall bounds with the bounds of the first shape
            var overallBounds = shapesList[0].GetBoundingBox();

            // This is the same edge-wise union as the moved version, with no offset applied.
            foreach (var shapeBounds in shapesList.Select(shape => shape.GetBoundingBox()))
            {
                overallBounds.Left = Math.Min(shapeBounds.Left, overallBounds.Left);
                overallBounds.Right = Math.Max(shapeBounds.Right, overallBounds.Right);
                overallBounds.Top = Math.Min(shapeBounds.Top, overallBounds.Top);
                overallBounds.Bottom = Math.Max(shapeBounds.Bottom, overallBounds.Bottom);
            }

            return overallBounds;
        }

        /// <summary>
        /// Only a typed shape of kind TextBox or EditableTextBox counts. A shape without
        /// ITypedShape is always false.
        /// </summary>
        public static bool IsShapeForSwapping(this IShape shape)
        {
            return shape is ITypedShape typedShape && typedShape.ShapeType switch
            {
                ShapeType.TextBox or ShapeType.EditableTextBox => true,
                _ => false
            };
        }
    }
}
