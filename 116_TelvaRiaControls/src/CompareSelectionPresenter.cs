/*
 * Templated control carrying a count and a text summary for each of two groups, main and sub, as
 * direct properties for template binding. Each CLR setter writes its backing field through
 * SetAndRaise, so bound template parts are notified of changes. No value is derived from another,
 * so callers keep counts and summaries consistent.
 */
using Avalonia;
using Avalonia.Controls.Primitives;

namespace TelvaRia.Controls;

public class CompareSelectionPresenter : TemplatedControl
{
    /// <summary>
    /// The registration's lambdas go through the CLR property, so a binding or SetValue call ends
    /// up in MainGamesCount's setter and its field.
    /// </summary>
    public static readonly DirectProperty<CompareSelectionPresenter, int> MainGamesCountProperty
        = AvaloniaProperty.RegisterDirect<CompareSelectionPresenter, int>(nameof(MainGamesCount),
            o => o.MainGamesCount, (c, v) => c.MainGamesCount = v);

    public static readonly DirectProperty<CompareSelectionPresenter, int> SubGamesCountProperty
        = AvaloniaProperty.RegisterDirect<CompareSelectionPresenter, int>(nameof(SubGamesCount),
            o => o.SubGamesCount, (c, v) => c.SubGamesCount = v);

    public static readonly DirectProperty<CompareSelectionPresenter, string> MainGamesSummaryProperty
        = AvaloniaProperty.RegisterDirect<CompareSelectionPresenter, string>(nameof(MainGamesSummary),
            o => o.MainGamesSummary, (c, v) => c.MainGamesSummary = v);

    public static readonly DirectProperty<CompareSelectionPresenter, string> SubGamesSummaryProperty
        = AvaloniaProperty.RegisterDirect<CompareSelectionPresenter, string>(nameof(SubGamesSummary),
            o => o.SubGamesSummary, (c, v) => c.SubGamesSummary = v);

    public int MainGamesCount
    {
        get => _mainGamesCount;
        set => SetAndRaise(MainGamesCountProperty, ref _mainGamesCount, value);
    }

	public int SubGamesCount
    {
        get => _subGamesCount;
        set => SetAndRaise(SubGamesCountProperty, ref _subGamesCount, value);
    }

    public string MainGamesSummary
    {
        get => _mainGamesSummary;
        set => SetAndRaise(MainGamesSummaryProperty, ref _mainGamesSummary, value);
    }

    public string SubGamesSummary
    {
        get => _subGamesSummary;
        set => SetAndRaise(SubGamesSummaryProperty, ref _subGamesSummary, value);
    }

    #region Private fields

    /// <summary>
    /// Counts start at zero and summaries at null until a caller sets them.
    /// </summary>
    private int _mainGamesCount;
    private int _subGamesCount;
    private string _mainGamesSummary;
    private string _subGamesSummary;

    #endregion
}
