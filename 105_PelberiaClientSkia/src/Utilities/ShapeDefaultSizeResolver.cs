using SkiaSharp;
using Pelberia.Client.Skia.Primitives;
using System;

namespace Pelberia.Client.Skia.Utilities
{
    /// <summary>
    /// Provides functionality to calculate the default sizes of shapes based 
    /// on their types and a specified cell size.
    /// </summary>
    /// <remarks>This class is designed to assist in determining the shape
    /// dimensions for various types of shapes, such as  rectangles, circles, and images, 
    /// by using a specified cell size to calculate proportional sizes. The methods in this class
    /// are static and stateless, making them suitable for utility calculations  involving shape
    /// sizing logic.</remarks>
    public static class ShapeDefaultSizeResolver
    {
        /// <summary>
        /// Calculates the default size for a given shape type based on the specified cell size.
        /// </summary>
        /// <remarks>The method determines the default size of a shape by multiplying the cell size with a
        /// predefined factor, which varies depending on the shape type. Ensure
        /// that the <paramref name="cellSize"/> is positive to avoid invalid results.</remarks>
        /// <param name="shapeType">The type of the shape for which to calculate the default size. Must be a valid value of <see cref="ShapeType"/>.</param>
        /// <param name="cellSize">The base size of a cell, in pixels. Must be a positive integer.</param>
        /// <param name="shapeVariant">Optional variant of the shape; a "Handoff line" gets a shorter line.</param>
        /// <returns>An <see cref="SKSize"/> representing the default width and height of the shape, calculated based on the
        /// specified cell size and shape type.</returns>
        /// <exception cref="ArgumentOutOfRangeException">Thrown if <paramref name="cellSize"/> is less than or equal to 0.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Thrown if <paramref name="shapeType"/> is not a valid value of <see cref="ShapeType"/>.</exception>
        public static SKSize GetDefaultSizeForShape(ShapeType shapeType, int cellSize, string shapeVariant = null)
        {
            // Validate input
            if (cellSize <= 0)
            {
                // Checked before the shape type, so a bad cellSize throws even when the type is
                // also unknown. Zero or a negative value would give empty or inverted sizes.
                throw new ArgumentOutOfRangeException(nameof(cellSize), "Should be positive number greater than 0");
            }

            // Define default size in pixels
            switch (shapeType)
            {
                // Text boxes and both clip kinds share a 7 by 3 cell size. With cellSize 10 that
                // is 70 by 30 pixels.
                case ShapeType.TextBox:
                case ShapeType.AutoClip:
                case ShapeType.ManualClip:
                    return new SKSize(
                        7 * cellSize,
                        3 * cellSize);
                // Shell is the only default that is taller than it is wide, at 17 by 21 cells.
                case ShapeType.Shell:
                    return new SKSize(
                        17 * cellSize,
                        21 * cellSize);
                case ShapeType.ShotChart:
                    return new SKSize(
                        17 * cellSize,
                        16 * cellSize);
                case ShapeType.Image:
                    return new SKSize(
                        17 * cellSize,
                        16 * cellSize);
                case ShapeType.FilledRectangle:
                    return new SKSize(
                        10 * cellSize,
                        8 * cellSize);
                case ShapeType.Circle:
                    return new SKSize(
                        16 * cellSize,
                        20 * cellSize);
                case ShapeType.Arrow:
                    return new SKSize(
                        6 * cellSize,
                        6 * cellSize);
                case ShapeType.Line:
                    // This is an exact, case-sensitive match. Null or any other string falls
                    // through to the full 16-cell line. Both line sizes have zero height.
                    if (shapeVariant == "Handoff line")
                    {
                        return new SKSize(
                            8 * cellSize,
                            0);
                    }
                    else
                    {
                        return new SKSize(
                            16 * cellSize,
                            0);
                    }
                case ShapeType.EditableTextBox:
                    return new SKSize(
                        32 * cellSize,
                        6 * cellSize);
                case ShapeType.Sticker:
                    return new SKSize(
                        6 * cellSize,
                        6 * cellSize);
                case ShapeType.Spotlight:
                    return new SKSize(
                        10 * cellSize,
                        3 * cellSize);
                // Angle gets zero height, like a line, so only its width scales with cellSize.
                case ShapeType.Angle:
                    return new SKSize(
                        16 * cellSize,
                        0);
                case ShapeType.Region:
                    return new SKSize(
                        10 * cellSize,
                        8 * cellSize);

                // Every ShapeType without a case here throws, so a new shape type needs its own
                // case.
                default:
                    throw new ArgumentOutOfRangeException(nameof(shapeType), shapeType, null);
            }
        }

        /// <summary>
        /// Only the two text box kinds have a smaller size, 5 by 2 cells, against defaults of 7 by
        /// 3 and 32 by 6. With cellSize 10 that is 50 by 20 pixels. Every other type throws.
        /// </summary>
        public static SKSize GetSmallerSizeForShape(ShapeType shapeType, int cellSize)
        {
            // Validate input
            if (cellSize <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(cellSize), "Should be positive number greater than 0");
            }

            return shapeType switch
            {
                ShapeType.TextBox or ShapeType.EditableTextBox =>
                new SKSize(
                    5 * cellSize,
                    2 * cellSize),
                _ => throw new ArgumentOutOfRangeException(nameof(shapeType), shapeType, null),
            };
        }
    }
}
