/*
 * Gives a shape's configuration as one of its facet interfaces by a plain type test: each method
 * reads Configuration and casts it with as, so callers such as the link queries can ask for one
 * facet and skip any shape whose configuration lacks it. None of the methods changes the
 * configuration or keeps the result, so every call tests again against the current Configuration.
 */
namespace Pelberia.Client.Skia.Shapes.Interfaces;

/// <summary>
/// A shape's configuration seen as one of its facets, or null when the shape's configuration lacks it.
/// </summary>
public static class ShapeConfigExtensions
{
    /// <summary>
    /// The null-conditional read lets the method be called on a null shape, which then yields null
    /// instead of throwing.
    /// </summary>
    public static ILinkShapeConfiguration? LinkConfiguration(this IWithShapeConfiguration shape) => shape?.Configuration as ILinkShapeConfiguration;

    public static IShapeTextConfiguration? TextConfiguration(this IWithShapeConfiguration shape) => shape?.Configuration as IShapeTextConfiguration;

    public static IActivationLinkableShapeConfiguration? ActivationLinkableShapeConfiguration(this IWithShapeConfiguration shape) => shape?.Configuration as IActivationLinkableShapeConfiguration;

    public static IExclusiveLinkableShapeConfiguration? ExclusiveLinkableShapeConfiguration(this IWithShapeConfiguration shape) => shape?.Configuration as IExclusiveLinkableShapeConfiguration;

    /// <summary>
    /// The test is against IDeactivationSourceLinkableShapeConfiguration, so a configuration that
    /// is only an IDeactivationTargetShapeConfiguration gives null here.
    /// </summary>
    public static IDeactivationSourceLinkableShapeConfiguration? DeactivationLinkableShapeConfiguration(this IWithShapeConfiguration shape) => shape?.Configuration as IDeactivationSourceLinkableShapeConfiguration;

    public static IShapeConfigurationWithFill? ShapeConfigurationWithFill(this IWithShapeConfiguration shape) => shape?.Configuration as IShapeConfigurationWithFill;

    public static IShapeConfigurationWithFillStyle? ShapeConfigurationWithFillStyle(this IWithShapeConfiguration shape) => shape?.Configuration as IShapeConfigurationWithFillStyle;

    public static IShapeConfigurationWithBorder? ShapeConfigurationWithBorder(this IWithShapeConfiguration shape) => shape?.Configuration as IShapeConfigurationWithBorder;

    public static IShapeConfigurationWithBorderThickness? ShapeConfigurationWithBorderThickness(this IWithShapeConfiguration shape) => shape?.Configuration as IShapeConfigurationWithBorderThickness;

    public static IShapeImageBackgroundConfiguration? ImageBackgroundConfiguration(this IWithShapeConfiguration shape) => shape?.Configuration as IShapeImageBackgroundConfiguration;

    public static IShapeActionConfiguration? ActionConfiguration(this IWithShapeConfiguration shape) => shape?.Configuration as IShapeActionConfiguration;

    public static ITextBoxConfiguration? TextBoxConfiguration(this IWithShapeConfiguration shape) => shape?.Configuration as ITextBoxConfiguration;

    public static IExtendedShapeConfiguration? ExtendedConfiguration(this IWithShapeConfiguration shape) => shape?.Configuration as IExtendedShapeConfiguration;

    /// <summary>
    /// IActionableShapeConfiguration extends ITextBoxConfiguration and IShapeActionConfiguration,
    /// so whenever this returns non-null, TextBoxConfiguration and ActionConfiguration return that
    /// same object for the shape.
    /// </summary>
    public static IActionableShapeConfiguration? ActionableShapeConfiguration(this IWithShapeConfiguration shape) => shape?.Configuration as IActionableShapeConfiguration;
}
