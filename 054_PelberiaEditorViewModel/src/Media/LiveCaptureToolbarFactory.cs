/*
 * Builds the live-preview and live-capture view models for a toolbar and ties both to the caller's
 * CompositeDisposable, so they are disposed together with it. Without edit data, both are
 * placeholder types. Otherwise the capture view model always receives its own clone of the edit,
 * and so does an edit-bound preview, except for full-game edits, which get a placeholder preview.
 */
using System.Reactive.Disposables;
using ReactiveUI;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel;
using LanvaLix.Editor;

namespace Pelberia.Editor.ViewModel.Media;

public static class LiveCaptureToolbarFactory
{
    public static (ILivePreviewControlViewModel PreviewViewModel, ILiveCaptureControlViewModel LiveCaptureViewModel) Create(
        CustomerEditState edit,
        PlaylistType playlistType,
        PanelPlacement placement,
        PresentationViewType viewType,
        IDependencyInjectionContainer container,
        CompositeDisposable subscriptions)
    {
        if (edit?.Data == null)
        {
            var noPreview = new NoLivePreviewControlViewModel();
            noPreview.DisposeWith(subscriptions);

            var noCapture = new NoLiveCaptureControlViewModel();
            noCapture.DisposeWith(subscriptions);

            return (noPreview, noCapture);
        }

        // The descriptor, keyed by the edit's hash code, goes only to the preview view model.
        var descriptor = new PanelDescriptor(placement)
        {
            Id = edit.GetHashCode(),
            PlaylistType = playlistType,
            ViewType = viewType,
            EditType = edit.Data.EditType,
        };

        ILivePreviewControlViewModel preview = edit.Data.EditType != EditType.FullGameEditType
            ? container.CreateInstance<EditLivePreviewControlViewModel>((CustomerEditState)edit.Clone(false), playlistType, descriptor)
            : new NoLivePreviewControlViewModel();
        preview.DisposeWith(subscriptions);

        // A separate clone from the preview's, so updates each view model makes to its copy stay
        // apart.
        var liveCapture = container.CreateInstance<LiveCaptureControlViewModel>((CustomerEditState)edit.Clone(false));
        liveCapture.DisposeWith(subscriptions);

        return (preview, liveCapture);
    }
}
