namespace Pelberia.Editor.Model.Configuration;

/// <summary>
/// An image recently imported as a slide: its file and the title it was given.
/// </summary>
public record RecentImageSlide(string FileName, string Title);
