/*
 * Gives link shapes a default look chosen by their link type. ApplyToLinkShape builds a fresh
 * configuration through CreateDefaultConfiguration and copies its type, border, fill and
 * transparency onto the given shape, overwriting whatever the shape held before.
 */
using Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2;
using Pelberia.Client.Skia.Shapes.Abstraction.Link;
using Pelberia.Client.Skia.Shapes.ViewModels;

namespace Pelberia.Client.Controls.Tagging.ViewModels.Persistence;

public static class TaggingLinkEditorDefaults
{
    public static void ApplyToLinkShape(LinkShape linkShape, LinkType linkType)
    {
        var newConfig = CreateDefaultConfiguration(linkType);
        linkShape.LinkType = linkType;
        linkShape.BorderThickness = newConfig.BorderThickness;
        // The shape stores colours as XML strings while the configuration holds SKColor values, so
        // both border and fill go through SKConvert.ToXmlString; thickness, fill style and
        // transparency copy across as they are.
        linkShape.BorderColor = SKConvert.ToXmlString(newConfig.BorderColor);
        linkShape.Fill = SKConvert.ToXmlString(newConfig.Fill);
        linkShape.FillStyle = newConfig.FillStyle;
        linkShape.BorderColorTransparency = newConfig.BorderColorTransparency;
    }

    internal static LinkShapeConfigurationViewModel CreateDefaultConfiguration(LinkType linkType)
    {
        var result = new LinkShapeConfigurationViewModel
        {
            LinkType = linkType
        };

        // Only activation (green) and deactivation (red) links get a border colour; any other link
        // type keeps the view model's default border colour.
        switch (linkType)
        {
            case LinkType.Activation:
                result.BorderColor = SkiaSharp.SKColors.DarkGreen;
                break;

            case LinkType.Deactivation:
                result.BorderColor = SkiaSharp.SKColors.DarkRed;
                break;
        }

        return result;
    }
}
