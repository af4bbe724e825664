using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Skia.Shapes.Interfaces;
using SkiaSharp;

namespace Pelberia.Client.Skia.Operations;

/// <summary>
/// Lays several new buttons out in rows, left to right and top to bottom. The margin holds the
/// spacing between buttons (horizontal, vertical) and the half margin around each button
/// (horizontal, vertical): one button takes its width plus the spacing plus twice the half margin.
/// </summary>
public static class CreateMultipleButtonsUtils
{
    /// <summary>The number of columns of a near-square box: 5 buttons give 3 columns.</summary>
    public static int GetBoxColumnSize(int buttonCount) => Math.Max(1, (int)Math.Ceiling(Math.Sqrt(buttonCount)));

    public static (bool itCanFit, int maxButtonsInARow) CanFit(int buttonCount, SKRect space, SKSize buttonSize, (int, int, int, int) margin)
    {
        var (pitchX, pitchY) = Pitch(buttonSize, margin);
        var maxInRow = (int)Math.Floor(space.Width / pitchX);
        if (maxInRow < 1)
        {
            return (false, 0);
        }

        var rows = (int)Math.Ceiling(buttonCount / (double)maxInRow);
        return (rows * pitchY <= space.Height, maxInRow);
    }

    /// <summary>
    /// Sizes and places the buttons from the start point, maxButtonsInARow to a row, and returns the
    /// box they take.
    /// </summary>
    public static (SKRect boundingBox, int rows) ArrangeButtonsLeftToRightTopToBottom(
        IList<IResizableShape> buttons, SKPoint startLocation, SKSize buttonSize, (int, int, int, int) margin, int maxButtonsInARow)
    {
        var (pitchX, pitchY) = Pitch(buttonSize, margin);
        var columns = Math.Max(1, maxButtonsInARow);
        var box = SKRect.Empty;
        for (var i = 0; i < buttons.Count; i++)
        {
            var location = new SKPoint(
                startLocation.X + margin.Item1 + margin.Item3 + (i % columns * pitchX),
                startLocation.Y + margin.Item2 + margin.Item4 + (i / columns * pitchY));
            buttons[i].ChangeSizeTo(buttonSize.Width, buttonSize.Height, false);
            buttons[i].MoveLocationTo(location, false);
            var bounds = SKRect.Create(location, buttonSize);
            box = box.IsEmpty ? bounds : SKRect.Union(box, bounds);
        }

        return (box, (int)Math.Ceiling(buttons.Count / (double)columns));
    }

    /// <summary>
    /// Puts each shape back at its index, in index order; one past the end of the list is appended.
    /// </summary>
    public static void IndexInsertOrAddRange(IEnumerable<(IShape shape, int index)> shapes, IList<IShape> existingShapes)
    {
        foreach (var (shape, index) in shapes.OrderBy(s => s.index))
        {
            if (index >= 0 && index < existingShapes.Count)
            {
                existingShapes.Insert(index, shape);
            }
            else
            {
                existingShapes.Add(shape);
            }
        }
    }

    private static (float x, float y) Pitch(SKSize buttonSize, (int, int, int, int) margin) =>
        (buttonSize.Width + margin.Item1 + (2 * margin.Item3), buttonSize.Height + margin.Item2 + (2 * margin.Item4));
}
