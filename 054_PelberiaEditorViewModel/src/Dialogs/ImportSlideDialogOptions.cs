/*
 * Immutable value bundle holding an optional duration, a minimum range duration, a flag for
 * showing the duration, and a dialog title.
 */
namespace Pelberia.Editor.ViewModel.Dialogs;
public record ImportSlideDialogOptions(ulong? Duration, ulong RangeDurationMin, bool ShowDuration, string DialogTitle);
