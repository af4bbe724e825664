/*
 * Supplies the string ids that the TextOverlayTypeId attribute attaches to shape-configuration
 * view models, as ShapeConfigurationViewModel and BorderedShapeConfigurationViewModel do. Each id
 * is a const whose value is spelled exactly like its own name.
 */
using ReactiveUI;
using Pelberia.Client.Controls.Skia.ViewModels.Serialization;
using Pelberia.Client.Skia.Shapes.ViewModels;

namespace Pelberia.Client.Controls.Skia.ViewModels.Serialization;

public static class ModelTypeIds
{
    /// <summary>
    /// Because nameof supplies the value, renaming a constant also changes its string, so anything
    /// already matched against the old text stops matching.
    /// </summary>
    public const string ShapeConfiguration = nameof(ShapeConfiguration);
    public const string BorderedShapeConfiguration = nameof(BorderedShapeConfiguration);

    /// <summary>
    /// Being const, each value is copied into the compiled code of every assembly that references
    /// it, so a changed value only reaches those assemblies after they are rebuilt.
    /// </summary>
    public const string BorderedTextShapeConfiguration =
        nameof(BorderedTextShapeConfiguration);

    public const string ExtendedShapeConfiguration = nameof(ExtendedShapeConfiguration);
    public const string TextOverlayShapeConfiguration = nameof(TextOverlayShapeConfiguration);

    public const string EditableTextBoxShapeConfiguration =
        nameof(EditableTextBoxShapeConfiguration);

    public const string TextOverlayDefaultSettingsShapeConfiguration =
        nameof(TextOverlayDefaultSettingsShapeConfiguration);

    public const string FreeHandDrawShapeConfiguration = nameof(FreeHandDrawShapeConfiguration);
    public const string ImageShapeConfiguration = nameof(ImageShapeConfiguration);
    public const string DashedRectangleShapeConfiguration = nameof(DashedRectangleShapeConfiguration);
    public const string LineShapeConfiguration = nameof(LineShapeConfiguration);
    public const string DashedCircleShapeConfiguration = nameof(DashedCircleShapeConfiguration);
    public const string ArrowShapeConfiguration = nameof(ArrowShapeConfiguration);
    public const string BulkTextOverlayShapeConfiguration = nameof(BulkTextOverlayShapeConfiguration);
    public const string StickerShapeConfiguration = nameof(StickerShapeConfiguration);
    public const string SpotlightShapeConfiguration = nameof(SpotlightShapeConfiguration);
    public const string AngleShapeConfiguration = nameof(AngleShapeConfiguration);
    public const string MultiLineShapeConfiguration = nameof(MultiLineShapeConfiguration);
    public const string RegionShapeConfiguration = nameof(RegionShapeConfiguration);
    /// <summary>
    /// A new configuration type gets its id by adding a constant here in the same nameof form,
    /// which keeps the name and the value identical.
    /// </summary>
    public const string TitleSlideTextBoxShapeConfiguration = nameof(TitleSlideTextBoxShapeConfiguration);
}
