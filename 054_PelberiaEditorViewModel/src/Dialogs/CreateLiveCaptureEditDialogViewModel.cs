/*
 * Backs the live capture dialog as a set of reactive links. The constructor wires the edit option
 * to IsCreateEditEnabled, the chosen sources to the computed stream, audio and preview flags, and
 * the inputs to the validation rules and the accept command. InitializeAsync must run after
 * construction: it loads the sources and restores the values stored last. Accept writes those
 * values back before closing. A source is stored as a key made from its device name and tag, and
 * FindSource matches that key against the freshly loaded sources.
 */
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using ReactiveUI.Validation.Extensions;
using System.Reactive.Disposables;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture.DialogValues;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Services;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.SourceManager.VMS.Services.Extensions;
using Pelberia.SourceManager.VMS.Services.Interfaces;
using Pelberia.SourceManager.VMS.Services.LivePreview;

namespace Pelberia.Editor.ViewModel.Dialogs;

/// <summary>
/// The create live capture dialog: the video and audio source to record from (a capture device or
/// a network stream with its URL), the event type and game, what to create from the capture (a
/// timeline, a custom edit or the capture only), where the new edit opens, and the performance and
/// upload options. The values chosen are stored on accept and start the next dialog.
/// </summary>
public partial class CreateLiveCaptureEditDialogViewModel : CreateIngestionDialogViewModelBase
{
    /// <summary>
    /// When null, InitializeAsync restores nothing and Accept saves nothing.
    /// </summary>
    private readonly ICreateLiveCaptureDialogValuesStore? _dialogValuesStore;
    private readonly IIngestionSourcesFactory _ingestionSourcesFactory;
    /// <summary>
    /// When null, no preview URLs arrive and source changes are not passed on.
    /// </summary>
    private readonly ILivePreviewManager? _livePreviewManager;

    public CreateLiveCaptureEditDialogViewModel(string editName, InfrastructureBroker infrastructureBroker, AppBroker appBroker,
        ICreateLiveCaptureDialogValuesStore? dialogValuesStore, IScopeAccessProvider scopeAccessProvider,
        IIngestionSourcesFactory ingestionSourcesFactory, ILivePreviewManager? livePreviewManager = null)
        : base(editName, infrastructureBroker, appBroker, scopeAccessProvider)
    {
        _dialogValuesStore = dialogValuesStore;
        // The factory is required; a null one throws ArgumentNullException.
        _ingestionSourcesFactory = ingestionSourcesFactory ?? throw new ArgumentNullException(nameof(ingestionSourcesFactory));
        _livePreviewManager = livePreviewManager;

        // Without the right to manage source edits no timeline can be created.
        EditOptions = ScopeAccessProvider.ManageSourceEdits
            ? [CaptureAction.CreateTimeline, CaptureAction.CreateCustomEdit, CaptureAction.CaptureOnly]
            : [CaptureAction.CreateCustomEdit, CaptureAction.CaptureOnly];
        // The first offered option is the default: a timeline when permitted, otherwise a custom
        // edit. InitializeAsync may replace it with the stored action.
        SelectedEditOption = EditOptions[0];
        OpenTo = PanelPlacement.ShowOnlyLivePanel;
        DoUploadToCloud = true;

        SelectPanelPlacementCommand = ReactiveCommand.Create<PanelPlacement>(p => { OpenTo = p; }).DisposeWith(Disposables);
        TogglePerfModeCommand = ReactiveCommand.Create(() => { IsPerfMode = !IsPerfMode; }).DisposeWith(Disposables);
        // Starting the audio preview is possible only while IsAudioPreviewAvailable is true.
        StartAudioPreviewCommand = ReactiveCommand.Create(() => { IsAudioPreviewing = true; },
            this.WhenAnyValue(x => x.IsAudioPreviewAvailable)).DisposeWith(Disposables);
        StopAudioPreviewCommand = ReactiveCommand.Create(() => { IsAudioPreviewing = false; }).DisposeWith(Disposables);

        // Capture only creates no edit: the edit name is then neither typed nor required.
        this.WhenAnyValue(x => x.SelectedEditOption)
            .Subscribe(option => IsCreateEditEnabled = option != CaptureAction.CaptureOnly)
            .DisposeWith(Disposables);

        // The name field's state and watermark are computed, so their change notices are raised
        // here. IsRtmp and IsRtsp fire because OnSourcesChanged raises them.
        this.WhenAnyValue(x => x.IsCreateEditEnabled, x => x.IsRtmp, x => x.IsRtsp)
            .Subscribe(_ =>
            {
                this.RaisePropertyChanged(nameof(IsEditNameEnabled));
                this.RaisePropertyChanged(nameof(EditNameWatermark));
            })
            .DisposeWith(Disposables);

        // The video source decides the URL field, the audio choice and the preview.
        this.WhenAnyValue(x => x.SelectedIngestionSource, x => x.SelectedAudioIngestionSource)
            .Subscribe(_ => OnSourcesChanged())
            .DisposeWith(Disposables);

        // Any input that a rule or the accept check reads makes the accept command re-query
        // whether it can run.
        this.WhenAnyValue(x => x.VideoName, x => x.EditName, x => x.PublishUrl, x => x.SelectedIngestionSource,
                x => x.SelectedEditOption)
            .Subscribe(_ => AcceptCommand?.RaiseCanExecuteChanged())
            .DisposeWith(Disposables);

        // A name made only of whitespace fails.
        this.ValidationRule(vm => vm.VideoName, name => !string.IsNullOrWhiteSpace(name), "Video Name is required")
            .DisposeWith(Disposables);
        // The edit name passes whenever no edit is created, so capture only needs no name.
        this.ValidationRule(vm => vm.EditName,
                this.WhenAnyValue(x => x.EditName, x => x.IsCreateEditEnabled,
                    (name, createEdit) => !createEdit || !string.IsNullOrWhiteSpace(name)),
                valid => valid, _ => "Edit Name is required")
            .DisposeWith(Disposables);
        // Reuses IsPublishUrlValid, which passes automatically for sources that are not streams.
        this.ValidationRule(vm => vm.PublishUrl,
                this.WhenAnyValue(x => x.PublishUrl, x => x.IsRtmp, x => x.IsRtsp, IsPublishUrlValid),
                valid => valid, _ => "A stream URL is required")
            .DisposeWith(Disposables);
        // A null source fails, as does an unsupported one.
        this.ValidationRule(vm => vm.SelectedIngestionSource, source => source is { IsSupported: true },
                "Choose a supported video source")
            .DisposeWith(Disposables);

        if (_livePreviewManager != null)
        {
            // Updates arrive on the UI thread; a null set clears both preview URLs.
            _livePreviewManager.PreviewUrlsChanged.ObserveOnUI().Subscribe(urls =>
                {
                    PreviewUrl = urls?.Video;
                    PreviewAudioUrl = urls?.Audio;
                })
                .DisposeWith(Disposables);
            _livePreviewManager.IsPreviewAvailableChanged.ObserveOnUI()
                .Subscribe(available => IsPreviewAvailable = available)
                .DisposeWith(Disposables);
        }
    }

    /// <summary>
    /// The title depends on whether the dialog was opened with an existing edit's name.
    /// </summary>
    public override string Title => CanEditNameConfig ? "Live Capture" : "Add Live Capture to Edit";

    public IInfoDialogProvider InfoDialogProvider => AppBroker.InfoDialogProvider;

    public ICommand ShowInfoCommand => InfoDialogProvider.ShowInfoDialogCommand;

    public IReadOnlyDictionary<InfoDialogKind, bool> RemainingInfoDialogs => InfoDialogProvider.InfoButtonVisibilities;

    [Reactive]
    public partial string VideoName { get; set; } = string.Empty;

    [Reactive]
    public partial IReadOnlyList<IngestionSource> IngestionSources { get; private set; } = [];

    [Reactive]
    public partial IngestionSource? SelectedIngestionSource { get; set; }

    [Reactive]
    public partial IReadOnlyList<IngestionSource> AudioIngestionSources { get; private set; } = [];

    public bool HasAudioIngestionSources => AudioIngestionSources.Count > 0;

    [Reactive]
    public partial IngestionSource? SelectedAudioIngestionSource { get; set; }

    /// <summary>
    /// A network stream brings its own audio; only a capture device takes an audio source.
    /// </summary>
    public bool IsAudioEnabled => SelectedIngestionSource?.Device is { } device && !device.IsNetworkStream();

    /// <summary>
    /// Audio can be previewed only from a VidSdk device source, and only while the video source
    /// takes separate audio.
    /// </summary>
    public bool IsAudioPreviewAvailable => IsAudioEnabled && SelectedAudioIngestionSource is VidSdkDeviceIngestionSource;

    [Reactive]
    public partial bool IsAudioPreviewing { get; set; }

    public ReactiveCommand<Unit, Unit> StartAudioPreviewCommand { get; }

    public ReactiveCommand<Unit, Unit> StopAudioPreviewCommand { get; }

    /// <summary>
    /// Computed from the selected source, so its change notice comes from OnSourcesChanged.
    /// </summary>
    public bool IsRtmp => SelectedIngestionSource?.Device?.IsRemoteRtmpStream() == true;

    public bool IsRtsp => SelectedIngestionSource?.Device?.IsRemoteRtspStream() == true;

    [Reactive]
    public partial string PublishUrl { get; set; } = string.Empty;

    public IReadOnlyList<CaptureAction> EditOptions { get; }

    [Reactive]
    public partial CaptureAction SelectedEditOption { get; set; }

    /// <summary>
    /// The option can be changed only when the dialog creates a new edit.
    /// </summary>
    public bool IsEditOptionEnabled => CanEditNameConfig;

    public bool IsEditNameEnabled => CanEditName;

    public string EditNameWatermark => IsCreateEditEnabled ? "Required" : string.Empty;

    [Reactive]
    public partial PanelPlacement OpenTo { get; set; }

    public ReactiveCommand<PanelPlacement, Unit> SelectPanelPlacementCommand { get; }

    [Reactive]
    public partial bool IsPerfMode { get; set; }

    public ReactiveCommand<Unit, Unit> TogglePerfModeCommand { get; }

    public bool IsUploadNow => DoUploadToCloud;

    [Reactive]
    public partial bool IsPreviewAvailable { get; set; }

    [Reactive]
    public partial bool IsPreviewing { get; set; }

    [Reactive]
    public partial string? PreviewUrl { get; set; }

    [Reactive]
    public partial string? PreviewAudioUrl { get; set; }

    /// <summary>
    /// Loads the sources and starts from the values the dialog stored last: the same sources and
    /// event type when they are still there, else the first ones.
    /// </summary>
    public async Task InitializeAsync()
    {
        // The factory returns video and audio sources together; each list is copied before being
        // shown.
        var (video, audio) = await _ingestionSourcesFactory.GetAllAsync();
        IngestionSources = video.ToList();
        AudioIngestionSources = audio.ToList();
        this.RaisePropertyChanged(nameof(HasAudioIngestionSources));

        var values = _dialogValuesStore == null ? null : await _dialogValuesStore.LoadLiveCaptureValues();
        // A stored event type is used only if it is still offered; otherwise it falls back to the
        // first type, Practice.
        SelectedEventType = values != null && EventTypes.Contains(values.GameType) ? values.GameType : EventTypes[0];
        if (values != null)
        {
            DoUploadToCloud = values.DoUploadToCloud;
            IsPerfMode = values.CapturePerformanceEnabled;
            IsPreviewing = values.IsLivePreviewEnabled;
            OpenTo = values.PanelPlacement;
            // A stored action that is no longer offered is ignored. For example, a stored
            // CreateTimeline for a user without ManageSourceEdits keeps CreateCustomEdit.
            if (EditOptions.Contains(values.CaptureAction))
            {
                SelectedEditOption = values.CaptureAction;
            }
        }

        // The sources must be set before PublishUrl, because IsRtmp and IsRtsp read
        // SelectedIngestionSource. With empty lists, both selections end up null.
        SelectedIngestionSource = FindSource(IngestionSources, values?.Source) ?? IngestionSources.FirstOrDefault();
        SelectedAudioIngestionSource = FindSource(AudioIngestionSources, values?.AudioSource) ?? AudioIngestionSources.FirstOrDefault();
        // The URL is restored from the stored field that matches the stream kind; for a device
        // source it stays empty.
        PublishUrl = IsRtmp ? values?.RemoteRtmpServerUrl ?? string.Empty
            : IsRtsp ? values?.RemoteRtspServerUrl ?? string.Empty : string.Empty;
    }

    /// <summary>
    /// async void like the import dialog: a failed save is logged and the dialog is accepted anyway.
    /// </summary>
    public override async void Accept()
    {
        // A failed save is logged and base.Accept still runs.
        try
        {
            if (_dialogValuesStore != null)
            {
                // The URL goes only into the field of its own stream kind and the other is saved
                // as empty.
                await _dialogValuesStore.Save(new CreateLiveCaptureDialogValues
                {
                    GameType = Type,
                    DoUploadToCloud = DoUploadToCloud,
                    IsCreateEditEnabled = IsCreateEditEnabled,
                    Source = SourceKey(SelectedIngestionSource),
                    AudioSource = SourceKey(SelectedAudioIngestionSource),
                    IsLivePreviewEnabled = IsPreviewing,
                    CapturePerformanceEnabled = IsPerfMode,
                    RemoteRtmpServerUrl = IsRtmp ? PublishUrl : string.Empty,
                    RemoteRtspServerUrl = IsRtsp ? PublishUrl : string.Empty,
                    CaptureAction = SelectedEditOption,
                    PanelPlacement = OpenTo
                });
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Unable to accept Create Live Capture dialog");
        }

        base.Accept();
    }

    /// <summary>
    /// Runs whenever either source changes: it refreshes the computed flags, stops an audio preview
    /// that is no longer possible, and updates the preview devices.
    /// </summary>
    private void OnSourcesChanged()
    {
        this.RaisePropertyChanged(nameof(IsRtmp));
        this.RaisePropertyChanged(nameof(IsRtsp));
        this.RaisePropertyChanged(nameof(IsAudioEnabled));
        this.RaisePropertyChanged(nameof(IsAudioPreviewAvailable));
        if (!IsAudioPreviewAvailable)
        {
            IsAudioPreviewing = false;
        }

        if (_livePreviewManager != null && SelectedIngestionSource?.Device is { } video)
        {
            // Audio is omitted for network streams, so the preview set may hold a null audio
            // device.
            var audio = IsAudioEnabled ? SelectedAudioIngestionSource?.Device : null;
            // The returned task is discarded and not awaited.
            _ = _livePreviewManager.HandlePreviewDeviceChanged(new PreviewDeviceSet(video, audio!));
        }
    }

    private static bool IsPublishUrlValid(string url, bool isRtmp, bool isRtsp)
    {
        if (!isRtmp && !isRtsp)
        {
            return true;
        }

        var scheme = isRtmp ? "rtmp" : "rtsp";
        return Uri.TryCreate(url?.Trim(), UriKind.Absolute, out var uri) && uri.Scheme == scheme;
    }

    /// <summary>
    /// Sources that share a device name (the two local RTMP entries) differ by their tag.
    /// </summary>
    private static string SourceKey(IngestionSource? source) =>
        source?.Device == null ? string.Empty : source.Device.Name + (source.Tag == null ? string.Empty : "|" + source.Tag);

    /// <summary>
    /// A null or empty key returns null, so the caller falls back to the first source. For example,
    /// the key "Cam|b" matches only the source whose device is named "Cam" and whose tag is "b".
    /// </summary>
    private static IngestionSource? FindSource(IEnumerable<IngestionSource> sources, string? key) =>
        string.IsNullOrEmpty(key) ? null : sources.FirstOrDefault(s => SourceKey(s) == key);
}
