/*
 * Immutable selection state, whether it is active and its rectangle, compared by value.
 */
using SkiaSharp;

namespace Pelberia.Client.Controls.Operations;

public record SelectionData(bool IsActive, SKRect Rectangle)
{
}
