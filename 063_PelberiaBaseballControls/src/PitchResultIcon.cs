/*
 * Shows a pitch result as an icon by turning the PitchResult property into a string key, IconType,
 * which only the class itself can set. The constructor's subscription keeps the key in step with
 * every PitchResult change. The icon starts with a one pixel border and a gray foreground.
 */
using System.Reactive.Linq;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Media;

using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Controls;

public sealed class PitchResultIcon : ContentControl
{
  public static readonly DirectProperty<PitchResultIcon, PitchResultCategory> PitchResultProperty =
    AvaloniaProperty.RegisterDirect<PitchResultIcon, PitchResultCategory>(
      "PitchResult", c => c.PitchResult, (c, v) => c.PitchResult = v);
  private PitchResultCategory _pitchResult;
  public PitchResultCategory PitchResult
  {
    get => _pitchResult;
    set => SetAndRaise(PitchResultProperty, ref _pitchResult, value);
  }

  public static readonly DirectProperty<PitchResultIcon, string> IconTypeProperty =
    AvaloniaProperty.RegisterDirect<PitchResultIcon, string>(
      nameof(IconType), c => c.IconType, (c, v) => c.IconType = v);
  private string _iconType;
  public string IconType
  {
    get => _iconType;
    private set => SetAndRaise(IconTypeProperty, ref _iconType, value);
  }

  static PitchResultIcon()
  {
    BorderThicknessProperty.OverrideDefaultValue<PitchResultIcon>(new Thickness(1));
    ForegroundProperty.OverrideDefaultValue<PitchResultIcon>(Brushes.Gray);
  }

  public PitchResultIcon()
  {
    // GetObservable emits the current value on subscription, so IconType is filled at construction
    // and not only after the first change.
    var pitchResultObservable = this.GetObservable(PitchResultProperty);
    var bindingObservable = pitchResultObservable.Select(GetPitchResultIconType);

    Bind(IconTypeProperty, bindingObservable.ToBinding());
  }

  /// <summary>
  /// Folds MarkedSwingAndMiss into SwingAndMiss, so both give "PitchResultSwingAndMiss". Other
  /// values use their own enum name, and a value outside the enum gives its number.
  /// </summary>
  private static string GetPitchResultIconType(PitchResultCategory pitchResult)
  {
    switch (pitchResult)
    {
      case PitchResultCategory.MarkedSwingAndMiss:
        pitchResult = PitchResultCategory.SwingAndMiss;
        break;
    }

    return "PitchResult" + pitchResult.ToString();
  }
}
