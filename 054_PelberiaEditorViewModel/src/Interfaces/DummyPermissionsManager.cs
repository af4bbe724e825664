/*
 * Grants capture permission unconditionally: every request completes at once with true, ignoring
 * the dialog and the show-message flag.
 */
using System.Threading.Tasks;
using Pelberia.Editor.ViewModel.Dialogs;

// ReSharper disable once CheckNamespace
namespace Pelberia.Editor.ViewModel.Interfaces
{
    public class DummyPermissionsManager : ICapturePermissionsManager
    {
        public Task<bool> TryRequestCapturePermission(DialogViewModel dialog, bool showMessageIfFailed = true)
        {
            return Task.FromResult(true);
        }
    }
}
