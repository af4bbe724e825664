/*
 * Templated control whose only member is a PitchResult value held as a direct property, raising
 * change notifications through SetAndRaise, with no logic of its own.
 */
using Avalonia;
using Avalonia.Controls.Primitives;

using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Controls;

public sealed class PitchResultIconControl : TemplatedControl
{
  public static readonly DirectProperty<PitchResultIconControl, PitchResult> PitchResultProperty =
    AvaloniaProperty.RegisterDirect<PitchResultIconControl, PitchResult>(
      nameof(PitchResult), c => c.PitchResult, (c, v) => c.PitchResult = v);
  private PitchResult _pitchResult;
  public PitchResult PitchResult
  {
    get => _pitchResult;
    set => SetAndRaise(PitchResultProperty, ref _pitchResult, value);
  }
}
