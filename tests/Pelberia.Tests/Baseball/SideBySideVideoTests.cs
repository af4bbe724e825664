using Pelberia.Baseball.Core.ViewModels.Games;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Tests.Baseball;

// The main window's compare chooser lists these modes: adding to both players, to the left or to the
// right one; the single-game mode is the at-bat view's own and is not offered.
public class SideBySideVideoTests
{
    [Fact]
    public void CompareChooserOffersBothLeftAndRightAndStartsOnBoth()
    {
        var modes = SideBySideVideoViewModel.BuildVideoCompareModesLocalize(null).Select(m => m.Model);

        Assert.Equal(new[] { VideoCompareMode.AddCompareBoth, VideoCompareMode.AddCompareToLeft, VideoCompareMode.AddCompareToRight }, modes);
        Assert.Equal(VideoCompareMode.AddCompareBoth, SideBySideVideoViewModel.DefaultCompareMode);
    }
}
