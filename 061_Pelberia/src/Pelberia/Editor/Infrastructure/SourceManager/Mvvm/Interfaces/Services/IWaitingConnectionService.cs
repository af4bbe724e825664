/*
 * Supplies an IWaitingDialog for showing a wait while work runs.
 */
namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services
{
    public interface IWaitingConnectionService
    {
        IWaitingDialog CreateWaitingDialog();
    }
}
