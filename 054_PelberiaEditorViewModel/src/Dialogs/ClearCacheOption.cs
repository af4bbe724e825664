/*
 * Pairs a whole-day count with a name as one cache-clearing choice.
 */
namespace Pelberia.Editor.ViewModel.Dialogs;

/// <summary>
/// Record equality treats options with equal Days and Name as identical.
/// </summary>
public record ClearCacheOption(int Days, string Name);
