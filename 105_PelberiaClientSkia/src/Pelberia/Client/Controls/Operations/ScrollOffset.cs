/*
 * Immutable pair of horizontal and vertical scroll offsets compared by value.
 */
using Pelberia.Client.Controls.Operations;

namespace Pelberia.Client.Controls.Operations;

public record ScrollOffset(double Horizontal, double Vertical);
