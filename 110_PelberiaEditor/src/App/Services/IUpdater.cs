/*
 * Contract for checking, downloading with progress and completion events, cancelling and applying
 * an update; VelopackUpdater needs CheckForUpdate before DownloadUpdate.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Pelberia.Editor.App.Services;

public interface IUpdater
{
    bool IsDeployed { get; }
    Task<bool> CheckForUpdate();

    event EventHandler<UpdateProgressChangedEventArgs> UpdateProgressChanged;
    event AsyncCompletedEventHandler UpdateCompleted;
    Task DownloadUpdate();

    void ApplyUpdateAndWaitForRestart();
    void CancelUpdate();
}
