/*
 * Stands in where live capture is unsupported: every command is null and every flag false, so
 * bound UI sees capture as unavailable.
 */
using System;
using System.ComponentModel;
using ReactiveUI;
using System.Runtime.CompilerServices;
using Pelberia.Editor.Mvvm;

namespace Pelberia.Editor.ViewModel.Media;

public sealed class NoLiveCaptureControlViewModel : ILiveCaptureControlViewModel, IDisposable
{
    /// <summary>
    /// Consumers binding these commands must tolerate null values.
    /// </summary>
    public IDelegateCommand CreateLiveCaptureEditCommand => null;
    public IAsyncCommand StopLiveCaptureCommand => null;
    public IAsyncCommand PauseLiveCaptureCommand => null;
    public IDelegateCommand ResumeLiveCaptureCommand => null;

    public bool IsLiveCaptureAvailable => false;
    public bool IsAnyLiveCaptureRunning => false;
    public bool IsLiveCapturePaused => false;

    public void Dispose()
    {
        GC.SuppressFinalize(this);
    }
}
