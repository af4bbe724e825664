/*
 * Saves a text overlay asynchronously when it has unsaved changes; two flags, both true by
 * default, control stopping and starting a timer.
 */
namespace Pelberia.Editor.ViewModel.Dialogs.TextOverlays
{
    public interface ITextOverlayCanvasSaver
	{
        Task SaveTextOverlayIfDirty(bool stopTimer = true, bool startTimer = true);
	}
}
