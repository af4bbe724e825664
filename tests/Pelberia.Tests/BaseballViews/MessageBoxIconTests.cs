using Avalonia.Headless.XUnit;
using Avalonia.Media.Imaging;
using Pelberia.Baseball.App;
using Pelberia.Common.Services;

namespace Pelberia.Tests.BaseballViews;

// The message box's icon converter reads its images from the library the parts build into (it looked for an
// assembly named Pelberia.Baseball.App, and its type initializer threw on every message box, e.g. Unhandled error).
public class MessageBoxIconTests
{
    [AvaloniaFact]
    public void The_message_box_icon_loads_from_the_library()
    {
        var icon = MessageBoxControl.MessageIconToImage.Convert(MessageIcon.Warning, typeof(Avalonia.Media.IImage), null, System.Globalization.CultureInfo.InvariantCulture);

        Assert.IsType<Bitmap>(icon);
    }
}
