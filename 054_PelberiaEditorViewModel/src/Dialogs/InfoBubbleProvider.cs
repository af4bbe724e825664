/*
 * Builds info bubble view models on request, skipping kinds the user has hidden and trial-only
 * kinds when the user is not on the MaxTrial subscription. The hidden kinds live in the user
 * options: the base class reads them through GetListFromOptions and writes them back through
 * UpdateToOptions. The subscription level is re-read whenever the user context raises Changed or
 * Loaded, and TryGetInfoBubble checks it on each call. Every bubble it builds carries a callback
 * that sets its own kind to do-not-show-again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using ReactiveUI;
using System.Reactive.Linq;
using ReactiveUI.SourceGenerators;
using Pelberia.Data;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Enums;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Dialogs.Info;
using Pelberia.Editor.ViewModel.Resources;
using Serilog;

namespace Pelberia.Editor.ViewModel.Dialogs;

/// <inheritdoc />
public partial class InfoBubbleProvider : DontShowOptionsSettingsManager<InfoBubbleKind>, IInfoBubbleProvider
{
    /// <summary>
    /// Handed to every bubble view model that CreateInfoBubble builds.
    /// </summary>
    private readonly IApplication _application;

    /// <summary>
    /// This holds the enum's default value until the first Changed or Loaded event arrives, so
    /// trial bubbles stay hidden until then unless that default is MaxTrial.
    /// </summary>
    [Reactive]
    public partial SubscriptionLevel Subscription { get; private set; }

    /// <inheritdoc/>
    public InfoBubbleProvider(IUserConfigurationService userConfigurationService, IApplication application, IScopeAccessProvider scopeAccessProvider, IUserContext userContext)
        : base(userConfigurationService)
    {
        _application = application;

        // The event carries no arguments, so the level is read fresh from scopeAccessProvider each
        // time. Both subscriptions are added to the base Disposables, so the handlers come off the
        // user context when that collection is disposed.
        Observable.FromEvent(handler => userContext.Changed += handler, handler => userContext.Changed -= handler)
            .Subscribe(_ => Subscription = scopeAccessProvider.Subscription)
            .DisposeWith(Disposables);

        // Loaded gets the same handler, so the level is also set when the user context finishes
        // loading, not just when it changes later.
        Observable.FromEvent(handler => userContext.Loaded += handler, handler => userContext.Loaded -= handler)
            .Subscribe(_ => Subscription = scopeAccessProvider.Subscription)
            .DisposeWith(Disposables);
    }

    /// <inheritdoc/>
    protected override IEnumerable<InfoBubbleKind> GetToggleableKinds()
    {
        // Every enum value counts as toggleable, including any kind with no arm in
        // CreateInfoBubbleFor.
        return Enum.GetValues(typeof(InfoBubbleKind)).OfType<InfoBubbleKind>();
    }

    /// <inheritdoc/>
    protected override List<InfoBubbleKind> GetListFromOptions(AppUserOptions appUserOptions)
    {
        // A missing ViewOptions or a null list means nothing is hidden. ToList gives the caller a
        // new list, so edits to it do not reach the stored options.
        return appUserOptions.ViewOptions?.HiddenInfoBubbleList == null ? [] : appUserOptions.ViewOptions.HiddenInfoBubbleList.ToList();
    }

    /// <inheritdoc/>
    protected override void UpdateToOptions(AppUserOptions appUserOptions, List<InfoBubbleKind> hiddenKinds)
    {
        // This swaps in the whole list rather than merging, so hiddenKinds must already contain
        // every kind that should stay hidden.
        appUserOptions.Update(x => x.HiddenInfoBubbleList = hiddenKinds);
    }

    /// <inheritdoc/>
    public InfoBubbleViewModel? TryGetInfoBubble(InfoBubbleKind kind)
    {
        // A kind the user opted out of, or a trial kind for a user not on the trial, yields null
        // before any view model is built, so a hidden bubble never allocates or logs.
        if (!CanShow(kind) || kind.IsForMaxTrialSubscription() && Subscription != SubscriptionLevel.MaxTrial)
            return null;

        // The lambda captures kind, so the bubble's do-not-show-again action marks only this kind.
        var ans = CreateInfoBubbleFor(kind, () => SetDoNotShowAgain(kind));
        // Null here can only come from the switch default, meaning the kind has no arm. The caller
        // then gets null, just as it does for a hidden kind.
        if (ans == null)
            Log.Error("Missing method for create info bubble for {Kind}", kind);
        return ans;
    }

    /// <summary>
    /// Each arm pairs a localized message with an optional learn-more address.
    /// LiveCaptureDialogSettings, MaxTrialControlPanelAutoTrimButton and VideosPaneReplaceButton
    /// pass null and get a bubble with no link.
    /// </summary>
    private InfoBubbleViewModel? CreateInfoBubbleFor(InfoBubbleKind kind, Action onDoNotShowAgain) =>
        kind switch
        {
            InfoBubbleKind.ControlPanelTrimButton => CreateInfoBubble(Strings.ControlPanelTrimButtonInfoBubbleMessage, "https://youtu.be/eAfeACB1f5A", onDoNotShowAgain),
            InfoBubbleKind.ImportDialogSettings => CreateInfoBubble(Strings.ImportDialogSettingsInfoBubbleMessage, "https://help.example/support/solutions/articles/77000565637-wireless-streaming-your-camera-in-the-editor-max", onDoNotShowAgain),
            InfoBubbleKind.CameraPanelLoginInfoText => CreateInfoBubble(Strings.CameraPanelLoginInfoTextInfoBubbleMessage, "https://help.example/support/solutions/articles/77000565637-wireless-streaming-your-camera-in-the-editor-max", onDoNotShowAgain),
            InfoBubbleKind.LiveCaptureDialogSettings => CreateInfoBubble(Strings.LiveCaptureDialogSettingsInfoBubbleMessage, null, onDoNotShowAgain),
            InfoBubbleKind.EditsFoldersExpander => CreateInfoBubble(Strings.EditsFoldersExpanderInfoBubbleMessage, "https://www.youtube.com/watch?v=-_DDbsBuBKg&list=PLE-3juRu6NhhbJehMLAkVUWRuP4_26mX5", onDoNotShowAgain),
            InfoBubbleKind.ShotChartExpander => CreateInfoBubble(Strings.ShotChartExpanderInfoBubbleMessage, "https://help.example/support/solutions/articles/77000576098-shot-chart-viewing-and-tagging-in-the-editor", onDoNotShowAgain),
            InfoBubbleKind.ControlPanelTextOverlayButton => CreateInfoBubble(Strings.ControlPanelTextOverlayButtonInfoBubbleMessage, "https://youtu.be/WvEdGZpqaZs", onDoNotShowAgain),
            InfoBubbleKind.MaxTrialControlPanelAutoTrimButton => CreateInfoBubble(Strings.MaxTrialControlPanelAutoTrimButtonInfoBubbleMessage, null, onDoNotShowAgain),
            InfoBubbleKind.MaxTrialMainWindowImportVideoButton => CreateInfoBubble(Strings.MaxTrialMainWindowImportVideoButtonInfoBubbleMessage, "https://help.example/support/solutions/articles/77000565522-max-importing-video", onDoNotShowAgain),
            InfoBubbleKind.MaxTrialMainWindowLiveCaptureButton => CreateInfoBubble(Strings.MaxTrialMainWindowLiveCaptureButtonInfoBubbleMessage, "https://help.example/support/solutions/articles/77000565636-max-starting-a-live-capture", onDoNotShowAgain),
            InfoBubbleKind.MaxTrialSourceEditsAddButton => CreateInfoBubble(Strings.MaxTrialSourceEditsAddButtonInfoBubbleMessage, "https://youtu.be/34IdQjMMAgc?si=OlURinDwu_duu9cN", onDoNotShowAgain),
            InfoBubbleKind.MaxTrialTaggingTemplateAddButton => CreateInfoBubble(Strings.MaxTrialTaggingTemplateAddButtonInfoBubbleMessage, "https://youtu.be/8Y1-W-ppf84?si=iPIvN-8UetS3hscf", onDoNotShowAgain),
            InfoBubbleKind.MaxTrialExportEditCombineIntoSingleFileCheckBox => CreateInfoBubble(Strings.MaxTrialExportEditCombineIntoSingleFileCheckBoxInfoBubbleMessage, "https://help.example/support/solutions/articles/77000565635-exporting-video", onDoNotShowAgain),
            InfoBubbleKind.MaxTrialStatusBarUnreadThreadsButton => CreateInfoBubble(Strings.MaxTrialStatusBarUnreadThreadsButtonInfoBubbleMessage, "https://help.example/support/solutions/articles/77000592903-clip-messaging", onDoNotShowAgain),
            InfoBubbleKind.VideosPaneReplaceButton => CreateInfoBubble(Strings.VideosPaneReplaceButtonInfoBubbleMessage, null, onDoNotShowAgain),
            _ => null
        };

    private InfoBubbleViewModel CreateInfoBubble(string message, string? learnMoreUri, Action onDoNotShowAgain)
    {
        // Message and LearnMoreUri are set by the initializer after the constructor runs.
        return new InfoBubbleViewModel(_application, onDoNotShowAgain)
        {
            Message = message,
            LearnMoreUri = learnMoreUri
        };
    }
}

public static class InfoBubbleProviderExtensions
{
    /// <summary>
    /// Trial gating depends on the member name, using an ordinal, case-sensitive prefix match. For
    /// example, MaxTrialSourceEditsAddButton gives true and ControlPanelTrimButton gives false.
    /// Renaming a member therefore changes who sees its bubble.
    /// </summary>
    public static bool IsForMaxTrialSubscription(this InfoBubbleKind kind) => kind.ToString().StartsWith("MaxTrial", StringComparison.Ordinal);
}
