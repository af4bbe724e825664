using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Utilities;
using SkiaSharp;

namespace Pelberia.Tests.Controls;

// A tagging shell holds other buttons. Its label and its add button sit on a row above its top
// edge: a press on that button is a press on the shell, and a shell created inside an area keeps
// room above it for the label.
public class ShellShapeLayoutTests
{
    private static ShellShape CreateShell(SKRect bounds) =>
        new(new ExtendedShapeConfigurationViewModel { Text = "Offense", FontSize = 14, AutoShrinkText = false },
            Guid.NewGuid(), bounds);

    [Fact]
    public void TheAddButtonAboveTheShellIsPartOfTheShell()
    {
        var shell = CreateShell(new SKRect(100, 100, 300, 300));
        var aboveRightCorner = new SKPoint(300 - shell.Padding.Right - 8, 92);

        Assert.True(shell.HitTestAddButton(aboveRightCorner));
        Assert.True(shell.HitTest(aboveRightCorner, out var part));
        Assert.Equal(ShapePartHit.Inside, part);
        Assert.False(shell.HitTest(new SKPoint(150, 92), out _));
    }

    [Fact]
    public void ANewShellLeavesRoomAboveItForItsLabel()
    {
        var area = new SKRect(0, 50, 500, 500);
        var size = ShapeDefaultSizeResolver.GetDefaultSizeForShape(ShapeType.Shell, 10);

        var adjusted = ShapeParentBoundsResolver.AdjustParentBoundsByShape(area, CreateShell(SKRect.Empty), size);

        Assert.True(adjusted.Top > area.Top);
        Assert.Equal(area with { Top = adjusted.Top }, adjusted);
    }
}
