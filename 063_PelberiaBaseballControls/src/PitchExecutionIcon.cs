/*
 * Derives a text key, IconType, from the PitchExecution value it is given. Both are direct
 * properties. The constructor binds IconType to a stream of PitchExecution changes, so IconType is
 * read-only from outside.
 */
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Controls;

public sealed class PitchExecutionIcon : ContentControl
{
    private string? _iconType;
    private PitchExecution _pitchExecution;

    public static readonly DirectProperty<PitchExecutionIcon, PitchExecution> PitchExecutionProperty =
        AvaloniaProperty.RegisterDirect<PitchExecutionIcon, PitchExecution>(nameof(PitchExecution),
            c => c.PitchExecution, (c, v) => c.PitchExecution = v);

    public static readonly DirectProperty<PitchExecutionIcon, string?> IconTypeProperty =
        AvaloniaProperty.RegisterDirect<PitchExecutionIcon, string?>(nameof(IconType), c => c.IconType, (c, v) => c.IconType = v);

    static PitchExecutionIcon()
    {
        // Instances start with a 1-unit border and a gray foreground unless styles or setters say
        // otherwise.
        BorderThicknessProperty.OverrideDefaultValue<PitchExecutionIcon>(new Thickness(1));
        ForegroundProperty.OverrideDefaultValue<PitchExecutionIcon>(Brushes.Gray);
    }

    public PitchExecutionIcon()
    {
        // Maps each PitchExecution value, starting with the current one, to its key. The binding
        // then keeps IconType in step.
        var iconType = this.GetObservable(PitchExecutionProperty).Select(GetPitchExecutionIconIconType);
        Bind(IconTypeProperty, iconType.ToBinding());
    }

    public PitchExecution PitchExecution
    {
        get => _pitchExecution;
        set => SetAndRaise(PitchExecutionProperty, ref _pitchExecution, value);
    }

    public string? IconType
    {
        get => _iconType;
        private set => SetAndRaise(IconTypeProperty, ref _iconType, value);
    }

    /// <summary>
    /// Prefixes the value's ToString text with "PitchExecution". For example, a value printing as
    /// "X" gives "PitchExecutionX".
    /// </summary>
    private string? GetPitchExecutionIconIconType(PitchExecution pitchExecution)
    {
        return $"PitchExecution{pitchExecution.ToString()}";
    }
}
