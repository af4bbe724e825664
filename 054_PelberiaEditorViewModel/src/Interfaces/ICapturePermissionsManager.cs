/*
 * Asynchronously asks for capture permission for a dialog and returns success; by default a
 * message is shown on failure.
 */
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.ViewModel.Interfaces
{
	public interface ICapturePermissionsManager
    {
        Task<bool> TryRequestCapturePermission(DialogViewModel dialog, bool showMessageIfFailed = true);
    }
}
