using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

/// <summary>
/// Opt-in replay hook: scoped by the concrete type of
/// <c>shapes</c> — <c>TextShape</c> and <c>LineArrowShape</c> reset in place;
/// other implementers may no-op until supported. Callers should target
/// <c>TextShape</c> or <c>LineArrowShape</c> unless another type opts in explicitly.
/// </summary>
public interface IResettableConfiguration
{
    /// <summary>
    /// Replay-affecting baseline: always <c>IsVisible = false</c>. Position, size,
    /// timing, and other fields are restored only when they differ from catastrophic
    /// test defaults (origin / empty path / zero timing) — manual edits survive.
    /// </summary>
    void ResetToDefaults(
        IEnumerable<IShape> shapes,
        Func<Pelberia.Client.Skia.Primitives.ShapeType, IShapeConfiguration> getDefaultConfiguration);
}
