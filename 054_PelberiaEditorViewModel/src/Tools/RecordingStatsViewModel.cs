/*
 * Turns the live capture service's memory-usage stream into a readable size string and a
 * three-step level for display, with zero meaning there is nothing to show.
 */
using System;
using ReactiveUI;

using ReactiveUI.SourceGenerators;

using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Pelberia.Editor.Infrastructure.Utilities;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Dialogs;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Tools;

public partial class RecordingStatsViewModel : ReactiveViewModelWithEvents
{
    /// <summary>
    /// Bytes in one mebibyte (1024 × 1024), used to express the level thresholds.
    /// </summary>
    private const long Mega = 1048576;
    public RecordingStatsViewModel(ILiveCaptureService liveCaptureService,
                                   IInfoDialogProvider infoDialogProvider,
                                   IEventManager eventManager) : base(eventManager)
    {
        InfoDialogProvider = infoDialogProvider;
        liveCaptureService.MemoryUsage.ObserveOnUI().Subscribe(mem => 
        {
            // Zero clears the text to null and sets the level to None rather than Good.
            if (mem == 0)
            {
                CaptureMemoryUsage = null;
                CaptureMemoryLevel = CaptureMemoryLevelState.None;
            }
            else
            {
                CaptureMemoryUsage = DiskSpaceUtilities.GetHumanReadableBytesDescription(mem);
                CaptureMemoryLevel = GetCaptureMemoryLevel(mem);
            }
        }).DisposeWith(Disposables);
    }

    /// <summary>
    /// Below 300 MiB gives Good, below 600 MiB gives Warning, and anything else gives Alert. So 450
    /// MiB gives Warning, and exactly 300 MiB already gives Warning.
    /// </summary>
    private CaptureMemoryLevelState GetCaptureMemoryLevel(ulong mem)
    {
        return mem < (300 * Mega) ? CaptureMemoryLevelState.Good :
               mem < (600 * Mega) ? CaptureMemoryLevelState.Warning :
               CaptureMemoryLevelState.Alert;
    }

    public IInfoDialogProvider InfoDialogProvider { get; }

    [Reactive]
    public partial string? CaptureMemoryUsage { get; set; }

    [Reactive]
    public partial CaptureMemoryLevelState CaptureMemoryLevel { get; set; }
}
