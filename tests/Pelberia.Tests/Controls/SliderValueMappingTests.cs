using Pelberia.Client.Controls.Slider;
using Pelberia.Client.Controls.Slider.ViewModels;

namespace Pelberia.Tests.Controls;

// The clip slider keeps each In marker before its Out marker by the minimum trim length and maps
// the markers to the trimmed duration.
public class SliderValueMappingTests
{
    [Fact]
    public void TrimInIsHeldBeforeTrimOutByTheMinimumLength()
    {
        using var slider = new SliderViewModel(500, 1000, 0, new SliderAppActionToolTipProvider(() => "in", () => "out"))
        {
            Duration = 10_000,
        };
        slider[SliderMarkerType.TrimOut].IsVisible = true;
        slider[SliderMarkerType.TrimOut].CurrentPosition = 5_000;
        slider[SliderMarkerType.TrimIn].IsVisible = true;

        Assert.Equal((0d, 4_000d), slider.GetAllowedDragBounds(SliderMarkerType.TrimIn));
        Assert.Equal(4_000, slider.CoercePositionToAllowedDragBounds(4_500, SliderMarkerType.TrimIn, out var within));
        Assert.False(within);

        slider[SliderMarkerType.TrimIn].CurrentPosition = 1_500;
        Assert.Equal(3_500, slider.TrimDuration);
    }
}
