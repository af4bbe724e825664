/*
 * Shows a practice swing result as an icon by mapping SwingResult to the string key IconType,
 * which only the class itself can set. The constructor's subscription keeps the key in step with
 * every change, including the initial value. Defaults give a one pixel border and a gray
 * foreground.
 */
using System.Reactive.Linq;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Media;

using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Controls;

public sealed class SwingResultIcon : ContentControl
{
  public static readonly DirectProperty<SwingResultIcon, PracticeSwingResult> SwingResultProperty =
    AvaloniaProperty.RegisterDirect<SwingResultIcon, PracticeSwingResult>(
      nameof(SwingResult), c => c.SwingResult, (c, v) => c.SwingResult = v);
  private PracticeSwingResult _swingResult;
  public PracticeSwingResult SwingResult
  {
    get => _swingResult;
    set => SetAndRaise(SwingResultProperty, ref _swingResult, value);
  }

  public static readonly DirectProperty<SwingResultIcon, string> IconTypeProperty =
    AvaloniaProperty.RegisterDirect<SwingResultIcon, string>(
      nameof(IconType), c => c.IconType, (c, v) => c.IconType = v);
  private string _iconType;
  public string IconType
  {
    get => _iconType;
    private set => SetAndRaise(IconTypeProperty, ref _iconType, value);
  }

  static SwingResultIcon()
  {
    BorderThicknessProperty.OverrideDefaultValue<SwingResultIcon>(new Thickness(1));
    ForegroundProperty.OverrideDefaultValue<SwingResultIcon>(Brushes.Gray);
  }

  public SwingResultIcon()
  {
    var swingResultObservable = this.GetObservable(SwingResultProperty);
    var bindingObservable = swingResultObservable.Select(GetSwingResultIconType);

    Bind(IconTypeProperty, bindingObservable.ToBinding());
  }

  /// <summary>
  /// Each value maps straight to "SwingResult" plus its enum name, with none of the folding the
  /// pitch icon does. An undefined value yields its number.
  /// </summary>
  private string GetSwingResultIconType(PracticeSwingResult swingResult) =>
    $"SwingResult{swingResult}";
}
