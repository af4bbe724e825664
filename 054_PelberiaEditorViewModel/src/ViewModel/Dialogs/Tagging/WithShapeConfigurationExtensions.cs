using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs.Tagging;

internal static class WithShapeConfigurationExtensions
{
    /// <summary>
    /// A shape can carry tags when its configuration is a taggable text box.
    /// </summary>
    public static bool IsTaggable(this IWithShapeConfiguration shape) => shape.Configuration is ITaggableTextBoxConfiguration;

    /// <summary>
    /// The shape's taggable text box configuration; null when it has none.
    /// </summary>
    public static ITaggableTextBoxConfiguration? TaggableTextConfiguration(this IWithShapeConfiguration shape) => shape.Configuration as ITaggableTextBoxConfiguration;
}
