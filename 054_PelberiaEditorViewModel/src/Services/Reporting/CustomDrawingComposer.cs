using SkiaSharp;

namespace Pelberia.Editor.ViewModel.Services.Reporting;

/// <summary>
/// Puts one drawing on a single page: the sequential composer with one drawing, its description in
/// the upper left header.
/// </summary>
public class CustomDrawingComposer : SequentialCustomDrawingComposer
{
    public CustomDrawingComposer(SKPicture picture, string title, string reportMiniTitle, string fileName, string description)
        : base(new[] { (title, picture) }, reportMiniTitle, fileName, description)
    {
    }
}
