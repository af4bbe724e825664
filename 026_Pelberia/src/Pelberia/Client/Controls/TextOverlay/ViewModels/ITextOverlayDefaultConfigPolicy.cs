using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Primitives;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels;

/// <summary>
/// Injection point for scene-specific default stroke/text styling. Splash passes
/// <see cref="Splash.Client.Controls.TextOverlay.ViewModels.Interfaces.ISplashDefaultConfigPolicy"/>
/// via <c>RegisterOverlayOptions</c>; core reads it via the <see cref="IShape"/> static constructor fallback.
/// Do not inject INavigationOwnerKeyProvider for this — attribute styling applies whenever the scene chose
/// to supply the policy, not only when the shell navigation owner is Review.
/// </summary>
public interface ITextOverlayDefaultConfigPolicy
{
    /// <summary>
    /// Returns nothing and changes the given config in place; the shape type lets styling differ
    /// per kind, such as Text versus Arrow.
    /// </summary>
    void ApplyStyle(ShapeType type, IShapeConfiguration config);
}
