/*
 * Wraps one dock pane content with the flags a pane picker shows, and runs its one-time
 * asynchronous initialization under a cancellation source that CancelInitialization can trip from
 * elsewhere. Initialize swaps in a fresh source and calls Content.Init only while the option is
 * not yet initialized. It registers transient playlist edits for auto-saving, then marks the
 * option initialized and raises ActivePanelInitializedEvent unless cancellation was requested.
 * Cancellation ends initialization quietly, without setting the flag or raising the event.
 */
using System;

using ReactiveUI;

using Pelberia.Controls.Interfaces;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Services.TempEditAutoSaving;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Content;

public class PaneContentOption : ReactiveObject, IWithIsEnabled
{
    public PresentationViewType ViewType => Content.ViewType;

    /// <summary>
    /// Types without a listed icon, such as Unknown, map to null.
    /// </summary>
    public string IconResourceName =>
        ViewType switch
        {
            PresentationViewType.Playlist => "Playlist",
            PresentationViewType.Timeline => "Timeline",
            PresentationViewType.Sequencer => "Sequencer",
            PresentationViewType.Matrix => "Matrix",
            PresentationViewType.Video => "Video",
            _ => null
        };

    public IDockPaneContentViewModel Content { get; }

    public bool IsDefault { get; set; }

    public bool IsRecipient { get; set; }

    public bool IsInitialized { get; private set; }

    public bool SupportsTagging { get; set; }

    private System.Threading.CancellationTokenSource _initCancellationSource = new();

    private bool _isEnabled = true;
    public bool IsEnabled
    {
        get => _isEnabled;
        set => this.RaiseAndSetIfChanged(ref _isEnabled, value);
    }

    public PaneContentOption(IDockPaneContentViewModel content)
    {
        Content = content;
    }

    /// <summary>
    /// A default option keeps initializing unless force is set. Otherwise the current source is
    /// cancelled, disposed and cleared, so a later call finds nothing to cancel.
    /// </summary>
    public void CancelInitialization(bool force)
    {
        if (IsDefault && !force)
        {
            return;
        }

        _initCancellationSource?.Cancel();
        _initCancellationSource?.Dispose();
        _initCancellationSource = null;
    }

    public async System.Threading.Tasks.Task Initialize(IEventManager eventManager, IAutoSavedEditRegistry autoSavedEditRegistry, bool isBackgroundInitialization)
    {
        Serilog.Log.Verbose("Initializing {ViewType} panel, isBackground: {IsBackground}", ViewType, isBackgroundInitialization);

        var initCancellationSource = new System.Threading.CancellationTokenSource();
        _initCancellationSource = initCancellationSource;

        var cancellationToken = initCancellationSource.Token;

        try
        {
            if (!IsInitialized)
            {
                await Content.Init(isBackgroundInitialization, cancellationToken)
                    .ConfigureAwait(false);

                // The registry receives a callback keyed by the transient id; when invoked, it
                // saves the edit and returns its EditId.
                if (Content is IDockPaneActionContentViewModel rvm
                    && autoSavedEditRegistry.AutoSaveEnabled
                    && Content.GetDescriptor().PlaylistType.IsTransient)
                {
                    // temp edit was initialized with new content, or was initial opened, ready for auto-saving
                    await autoSavedEditRegistry.Register(rvm.EditTransientId,
                        async () =>
                        {
                            await rvm.SaveEdit().ConfigureAwait(false);
                            return rvm.EditId;
                        }).ConfigureAwait(false);
                }
            }

            // Checked after the awaits so that a cancel requested while they ran still stops the
            // flag and the event. IsInitialized then stays false, so a later Initialize calls Init
            // again.
            cancellationToken.ThrowIfCancellationRequested();

            IsInitialized = true;

            eventManager.Raise<ActivePanelInitializedEvent, PanelChangedEventArgs>(new PanelChangedEventArgs(Content.GetDescriptor()));
        }
        catch (OperationCanceledException)
        {
        }

        // A newer Initialize call may already have replaced the field with its own source;
        // clearing only on reference equality keeps that newer source reachable for cancellation.
        if (ReferenceEquals(_initCancellationSource, initCancellationSource))
        {
            _initCancellationSource = null;
        }
        // dispose creation cancellation tokem
        initCancellationSource.Dispose();
    }
}
