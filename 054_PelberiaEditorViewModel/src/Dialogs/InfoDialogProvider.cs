using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs.Info;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Editor.ViewModel.Telemetry;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using ReactiveUI;
using Pelberia.Client;
using Pelberia.Client.Telemetry;

namespace Pelberia.Editor.ViewModel.Dialogs;

/// <summary>
/// Supplies the per-kind "don't show again" settings for info dialogs and builds and shows the
/// dialog for each kind. The hidden kinds are read from and written to the user's view options.
/// </summary>
public class InfoDialogProvider : DontShowOptionsSettingsManager<InfoDialogKind>, IInfoDialogProvider
{
    private readonly InfrastructureBroker _infrastructureBroker;
    private readonly IDependencyInjectionContainer _container;
    private readonly IAppActionService _appActionService;
    public ReactiveCommand<InfoDialogKind, Unit> ShowInfoDialogCommand { get; }

    private readonly CompositeDisposable _disposables = new CompositeDisposable();
    public InfoDialogProvider(InfrastructureBroker infrastructureBroker, ContextBroker contextBroker, IDependencyInjectionContainer container, IAppActionService appActionService) : base(contextBroker.UserConfigurationService)
    {
        _infrastructureBroker = infrastructureBroker;
        _container = container;
        _appActionService = appActionService;
        ShowInfoDialogCommand = ReactiveCommand.Create<InfoDialogKind>(ShowInfoDialog).DisposeWith(_disposables);
    }

    #region DontShowOptionsSettingsManager

    /// <summary>
    /// None is never offered as a toggleable kind, so only real dialog kinds can be turned off by
    /// the user.
    /// </summary>
    protected override IEnumerable<InfoDialogKind> GetToggleableKinds() => Enum.GetValues(typeof(InfoDialogKind)).OfType<InfoDialogKind>().Where(x => x != InfoDialogKind.None);

    protected override List<InfoDialogKind> GetListFromOptions(AppUserOptions appUserOptions)
    {
        // Both missing view options and a missing list mean that nothing is hidden, so an empty
        // list is returned instead of null.
        if (appUserOptions.ViewOptions?.HiddenInfoButtonList == null)
            return new List<InfoDialogKind>();
        // A copy is returned, so changes the base class makes to the list do not affect the stored
        // options until UpdateToOptions writes them back.
        return appUserOptions.ViewOptions.HiddenInfoButtonList.ToList();
    }

    /// <summary>
    /// The whole hidden list is replaced in one update rather than edited in place.
    /// </summary>
    protected override void UpdateToOptions(AppUserOptions appUserOptions, List<InfoDialogKind> hiddenKinds) => appUserOptions.Update(x => x.HiddenInfoButtonList = hiddenKinds);

    #endregion

    /// <summary>
    /// The telemetry activity is started before the CanShow check, so a click on a kind the user
    /// has hidden is still recorded, just with no status set.
    /// </summary>
    public void ShowInfoDialog(InfoDialogKind kind)
    {
        using var activity = OpenTelemetryClient.Instance.StartActivity(Keys.Activities.Help.InfoButtonClicked);
        activity?.SetTag(Keys.Properties.Description, kind);

        if (!CanShow(kind))
            return;

        // The callback captures this kind. It only runs when the dialog closes with the option
        // ticked, and then persists this kind as hidden.
        var infoDialog = CreateInfoDialogFor(kind, () => SetDoNotShowAgain(kind));
        if (infoDialog != null)
        {
            // "Don't show again" is applied only after the dialog closes. Ticking and then
            // unticking the box while it is open leaves the setting unchanged.
            _infrastructureBroker.DialogService.NavigateTo(infoDialog, onNavigatedBack: vm =>
            {
                if (vm.UseDoNotShowAgainOption && vm.DoNotShowAgain)
                    vm.OnDoNotShowAgainChanged();
            });
            activity?.SetStatus(ActivityStatusCode.Ok);
        }
        else
        {
            // Reaching this branch means the kind has no case in CreateInfoDialogFor and fell
            // through to the null default. Any new enum value needs its own case there.
            activity?.SetStatus(ActivityStatusCode.Error, "Missing method for create info dialog");
            Log.Error("Missing method for create info dialog for {Kind}", kind);
        }
    }

    /// <summary>
    /// Returns null for None and for any kind without a case. Kinds created with useDoNotShowAgain
    /// false are passed a null callback, and the factory accepts that only because the option is
    /// off.
    /// </summary>
    public InfoDialogViewModel CreateInfoDialogFor(InfoDialogKind kind, Action onDoNotShowAgain)
    {
        return kind switch
        {
            InfoDialogKind.AppDirectory => CreateInfoDialog(kind, Strings.AppDirectoryWarningDialogTitle, Strings.AppDirectoryWarningDialogMessage, onDoNotShowAgain, customDoNotShowAgainMessage:Strings.DontRemindMeAgain),
            InfoDialogKind.CustomerEdits => CreateInfoDialog(kind, Strings.CustomerEditsInfoDialogTitle, Strings.CustomerEditsInfoDialogMessage, onDoNotShowAgain),
            InfoDialogKind.EditFolders => CreateInfoDialog(kind, Strings.EditFoldersInfoDialogTitle, Strings.EditFoldersInfoDialogMessage, onDoNotShowAgain),
            InfoDialogKind.MatrixView => CreateInfoDialog(kind, Strings.MatrixViewInfoDialogTitle, Strings.MatrixViewInfoDialogMessage, onDoNotShowAgain),
            InfoDialogKind.TaggingButtonHotkey => CreateInfoDialog(kind, Strings.TaggingButtonHotkeyInfoTitle, Strings.TaggingButtonHotkeyInfoMessage, null, useDoNotShowAgain:false),
            InfoDialogKind.TaggingLinks => CreateInfoDialog(kind, Strings.TaggingLinksInfoDialogTitle, new LinksCustomInfoContentViewModel(), onDoNotShowAgain),
            InfoDialogKind.TaggingTemplate => CreateInfoDialog(kind, Strings.TaggingTemplateInfoDialogTitle, Strings.TaggingTemplateInfoDialogMessage, onDoNotShowAgain, learnMoreUri: "https://youtu.be/8Y1-W-ppf84?si=iPIvN-8UetS3hscf"),
            InfoDialogKind.VideoAssetLocalColumn => CreateInfoDialog(kind, Strings.VideoAssetLocalColumnInfoTitle, Strings.VideoAssetLocalColumnInfoMessage, onDoNotShowAgain),
            InfoDialogKind.ClearCachedClips => CreateInfoDialog(kind, Strings.ClearCachedClipsInfoTitle, Strings.ClearCachedClipsInfoMessage, null, useDoNotShowAgain:false),
            InfoDialogKind.TaggingHierarchy => CreateInfoDialog(kind, Strings.TaggingHierarchyInfoTitle, string.Format(Strings.TaggingHierarchyInfoMessage, PlatformHelper.IsOsx ? "return" : "enter"), onDoNotShowAgain),
            InfoDialogKind.RecordingStats => CreateInfoDialog(kind, Strings.RecordingStatsTitle, Strings.RecordingStatsInfoMessage, onDoNotShowAgain),
            InfoDialogKind.ImportingVideo => CreateInfoDialog(kind, Strings.ImportingVideoInfoTitle, Strings.ImportingVideoInfoMessage, null, useDoNotShowAgain:false),
            InfoDialogKind.AddSegment => CreateInfoDialog(kind, Strings.TimelineSegmentsInfoTitle, GetAddSegmentInfoDialogHotkeyMessage(), null, useDoNotShowAgain:false),
            InfoDialogKind.ShareEdit => CreateInfoDialog(kind, Strings.ShareEditInfoTitle, new ShareEditCustomInfoContentViewModel(), onDoNotShowAgain),
            InfoDialogKind.ObsStreaming => CreateInfoDialog(kind, Strings.ObsStreamingInfoTitle, Strings.ObsStreamingInfoMessage, onDoNotShowAgain),
            InfoDialogKind.ImportingVideoExpressOption => CreateInfoDialog(kind, Strings.ImportingVideoExpressOptionInfoTitle, Strings.ImportingVideoExpressOptionInfoMessage, onDoNotShowAgain),
            InfoDialogKind.SequencerView => CreateInfoDialog(kind, Strings.SequencerViewInfoDialogTitle, Strings.SequencerViewInfoDialogMessage, onDoNotShowAgain, learnMoreUri:"https://youtu.be/Hfyi0zxh9Kk?list=PLE-3juRu6NhhbJehMLAkVUWRuP4_26mX5"),
            InfoDialogKind.TaggingTemplateSynergyPresetRoster => CreateInfoDialog(kind, Strings.TaggingTemplateSynergyPresetRosterInfoDialogTitle, Strings.TaggingTemplateSynergyPresetRosterInfoDialogMessage, onDoNotShowAgain, learnMoreUri:"https://youtu.be/I-vOSIQceQI?si=mC-5SfHouAvPqwA0"),
            InfoDialogKind.TaggingTemplateSynergyPresetPossessions => CreateInfoDialog(kind, Strings.TaggingTemplateSynergyPresetPossessionsInfoDialogTitle, Strings.TaggingTemplateSynergyPresetPossessionsInfoDialogMessage, onDoNotShowAgain, learnMoreUri:"https://youtu.be/ot8VY4IyXHE?si=QpkzTGgjA_ofHnif"),
            InfoDialogKind.TaggingTemplateSynergyPresetPractice => CreateInfoDialog(kind, Strings.TaggingTemplateSynergyPresetPracticeInfoDialogTitle, Strings.TaggingTemplateSynergyPresetPracticeInfoDialogMessage, onDoNotShowAgain, learnMoreUri:"https://youtu.be/8Y1-W-ppf84?si=iPIvN-8UetS3hscf"),
            InfoDialogKind.TaggingDuplicatePresetButton => CreateInfoDialog(kind, Strings.TaggingDuplicatePresetButtonInfoDialogTitle, Strings.TaggingDuplicatePresetButtonInfoDialogMessage, onDoNotShowAgain, learnMoreUri:"https://youtu.be/fudvIJ-41Ts?si=1g5_Z5OSInFxTspO"),
            InfoDialogKind.TaggingSustainedLabel => CreateInfoDialog(kind, Strings.TaggingSustainedLabelInfoTitle, Strings.TaggingSustainedLabelInfoMessage, null, useDoNotShowAgain: false),
            _ => null
        };
    }

    /// <summary>
    /// Builds a dialog with a plain text message. If the checkbox is on, a callback is required, or
    /// nothing would persist the user's choice. When no custom checkbox text is given, the default
    /// hide-info text is used.
    /// </summary>
    private InfoDialogViewModel CreateInfoDialog(InfoDialogKind kind, string title, string message, Action onDoNotShowAgain, bool useDoNotShowAgain = true, string customDoNotShowAgainMessage = null, string learnMoreUri = null)
    {
        if (useDoNotShowAgain && onDoNotShowAgain == null)
            throw new ArgumentNullException(nameof(onDoNotShowAgain));
        return new InfoDialogViewModel(_infrastructureBroker, _container.GetService<AppBroker>(), kind, title, message, customInfoContentViewModel:null, useDoNotShowAgain, onDoNotShowAgain, customDoNotShowAgainMessage??Strings.HideInfoButtonMessage, learnMoreUri);
    }
    
    /// <summary>
    /// Does the same as the text overload, but with custom content in place of the message. Message
    /// is passed as null so the view shows the custom content.
    /// </summary>
    private InfoDialogViewModel CreateInfoDialog(InfoDialogKind kind, string title, ICustomInfoContentViewModel customInfoContentViewModel, Action onDoNotShowAgain, bool useDoNotShowAgain = true, string customDoNotShowAgainMessage = null, string learnMoreUri = null)
    {
        if (useDoNotShowAgain && onDoNotShowAgain == null)
            throw new ArgumentNullException(nameof(onDoNotShowAgain));
        return new InfoDialogViewModel(_infrastructureBroker, _container.GetService<AppBroker>(), kind, title, message:null, customInfoContentViewModel, useDoNotShowAgain, onDoNotShowAgain, customDoNotShowAgainMessage??Strings.HideInfoButtonMessage, learnMoreUri);
    }

    /// <summary>
    /// The hotkey is looked up each time the dialog is built, so the text matches the current key
    /// binding. If nothing is bound, a no-hotkey sentence is used in its place.
    /// </summary>
    private string GetAddSegmentInfoDialogHotkeyMessage()
    {
        var hotkey = _appActionService.TryGetHotkeyForAppAction(ActionKeys.TaggingAddSegment);
        var hotkeyDescription = hotkey.HasValue ? string.Format(Strings.TimelineSegmentsInfoContent_HotKey_Format, hotkey.Value.ToString()) : Strings.TimelineSegmentsInfoContent_NoHotKey;
        return string.Format(Strings.TimelineSegmentsInfoContent_Format, hotkeyDescription);
    }
}
