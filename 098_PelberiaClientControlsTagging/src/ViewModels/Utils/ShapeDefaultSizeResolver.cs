/*
 * Converts shape types into pixel sizes by multiplying a fixed width and height in grid cells by
 * the caller's cell size. The two static methods share the same checks: a cell size of zero or
 * less throws ArgumentOutOfRangeException, and so does a shape type the method does not cover. No
 * state is kept between calls.
 */
using System;
using SkiaSharp;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes;

namespace Pelberia.Client.Controls.Tagging.ViewModels.Utils;

public class ShapeDefaultSizeResolver
{
    private const int DefaultNewShapeWidth = 7;
    private const int DefaultNewShapeHeight = 3;

    private const int DefaultShellShapeWidth = 17;
    private const int DefaultShellShapeHeight = 21;
    
    private const int DefaultShotChartShapeWidth = 17;
    private const int DefaultShotChartShapeHeight = 16;

    private const int DefaultSmallShapeWidth = 5;
    private const int DefaultSmallNewShapeHeight = 2;

    public static SKSize GetDefaultSizeForShape(ShapeType shapeType, int cellSize)
    {
        // Rejecting zero and negative values means every returned size has a positive width and
        // height.
        if (cellSize <= 0)
            throw new ArgumentOutOfRangeException(nameof(cellSize), "Should be positive number greater than 0");

        // Worked example: Shell at cellSize 10 gives 170 by 210, and New, Free or Duplicate at
        // cellSize 10 gives 70 by 30.
        switch (shapeType)
        {
            case ShapeType.New:
            case ShapeType.Free:
            case ShapeType.Duplicate:
                return new SKSize(DefaultNewShapeWidth * cellSize, DefaultNewShapeHeight * cellSize);
            case ShapeType.Shell:
                return new SKSize(DefaultShellShapeWidth * cellSize, DefaultShellShapeHeight * cellSize);
            case ShapeType.ShotChart:
                return new SKSize(DefaultShotChartShapeWidth * cellSize, DefaultShotChartShapeHeight * cellSize);
            default:
                throw new ArgumentOutOfRangeException(nameof(shapeType), shapeType, null);
        }
    }

    /// <summary>
    /// Only New, Duplicate and Free have a smaller size, which is 5 by 2 cells (50 by 20 at
    /// cellSize 10); Shell, ShotChart and every other type throw.
    /// </summary>
    public static SKSize GetSmallerSizeForShape(ShapeType shapeType, int cellSize)
    {
        if (cellSize <= 0)
            throw new ArgumentOutOfRangeException(nameof(cellSize), "Should be positive number greater than 0");
        
        
        if (shapeType is ShapeType.New or ShapeType.Duplicate or ShapeType.Free)
            return new SKSize(DefaultSmallShapeWidth * cellSize, DefaultSmallNewShapeHeight * cellSize);

        throw new ArgumentOutOfRangeException(nameof(shapeType), shapeType, null);
    }
}
