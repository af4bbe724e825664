/*
 * Holds the user's settings as a set of option groups, each a reactive property seeded with its
 * group's defaults, plus four navigation button slots. Callers change a group through the matching
 * Update overload, which reassigns the whole property with what With returns, so each edit passes
 * through the generated setter and its change notification. The button slots live in plain backing
 * fields. The constructor fills them directly, so nothing fires during construction. The public
 * setters and preset loaders go through HandleNavigationButtonChanged, which refreshes the action
 * key's description and raises OnButtonOperationChanged.
 */
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace Pelberia.Editor.Model.Configuration;

public partial class AppUserOptions : ReactiveObject
{
    /// <summary>
    /// Each group starts from its type's NewWithDefaults result, so a fresh instance never holds a
    /// null group.
    /// </summary>
    [Reactive] public partial TextOverlayOptions TextOverlayOptions { get; set; } = OptionsBase<TextOverlayOptions>.NewWithDefaults();
    [Reactive] public partial TaggingOptions TaggingOptions { get; set; } = OptionsBase<TaggingOptions>.NewWithDefaults();
    [Reactive] public partial ViewOptions ViewOptions { get; set; } = OptionsBase<ViewOptions>.NewWithDefaults();
    [Reactive] public partial ControlPanelOptions ControlPanelOptions { get; set; } = OptionsBase<ControlPanelOptions>.NewWithDefaults();
    [Reactive] public partial TimelinePanelOptions TimelinePanelOptions { get; set; } = OptionsBase<TimelinePanelOptions>.NewWithDefaults();
    [Reactive] public partial ImportOptions ImportOptions { get; set; } = OptionsBase<ImportOptions>.NewWithDefaults();
    [Reactive] public partial ExportOptions ExportOptions { get; set; } = OptionsBase<ExportOptions>.NewWithDefaults();
    /// <summary>
    /// This group is built with its parameterless constructor instead of NewWithDefaults, and no
    /// Update overload exists for it here, so callers assign the property directly.
    /// </summary>
    [Reactive] public partial PersistentFilterOperatorOptions FilterOperatorOptions { get; set; } = new();
    [Reactive] public partial LivePreviewPlayerOptions LivePreviewPlayerOptions { get; set; } = OptionsBase<LivePreviewPlayerOptions>.NewWithDefaults();
    [Reactive] public partial InternalInterventionsOptions InternalInterventionsOptions { get; set; } = OptionsBase<InternalInterventionsOptions>.NewWithDefaults();
    [Reactive] public partial SlideOptions SlideOptions { get; set; } = OptionsBase<SlideOptions>.NewWithDefaults();
    [Reactive] public partial PlaybackOptions PlaybackOptions { get; set; } = OptionsBase<PlaybackOptions>.NewWithDefaults();
    [Reactive] public partial CustomActionKeyOptions CustomActionKeyOptions { get; set; } = OptionsBase<CustomActionKeyOptions>.NewWithDefaults();
    [Reactive] public partial GeneralOptions GeneralOptions { get; set; } = OptionsBase<GeneralOptions>.NewWithDefaults();
    [Reactive] public partial SacsOptions SacsOptions { get; set; } = OptionsBase<SacsOptions>.NewWithDefaults();
    [Reactive] public partial UnseenEditsOptions UnseenEditsOptions { get; set; } = OptionsBase<UnseenEditsOptions>.NewWithDefaults();
    [Reactive] public partial GridSortOptions GridSortOptions { get; set; } = OptionsBase<GridSortOptions>.NewWithDefaults();
    [Reactive] public partial CustomColorsOptions CustomColorsOptions { get; set; } = OptionsBase<CustomColorsOptions>.NewWithDefaults();
    [Reactive] public partial SearchPanelFilterOptions SearchPanelFilterOptions { get; set; } = OptionsBase<SearchPanelFilterOptions>.NewWithDefaults();
    /// <summary>
    /// This flag is a plain property, so setting it raises no change notification.
    /// </summary>
    public bool AutoRun { get; set; }

    /// <summary>
    /// Writes the four button slots through their backing fields, so no description update or
    /// OnButtonOperationChanged event happens while the object is being built.
    /// </summary>
    public AppUserOptions()
    {
        LoadDefaultBackForwardButtonsOperations();
    }

    /// <summary>
    /// Returns false and leaves TextOverlayOptions untouched when EqualsWith reports that applying
    /// the action would change nothing. Otherwise it applies the action through Update and returns
    /// true. Only the text overlay group has this checked variant.
    /// </summary>
    public bool UpdateWithEqualityCheck(Action<TextOverlayOptions> action)
    {
        if (TextOverlayOptions.EqualsWith(action))
            return false;
        Update(action);
        return true;
    }

    /// <summary>
    /// Every Update overload follows this pattern: the property is replaced with the result of
    /// With(action) rather than edited in place, so the reactive setter runs and subscribers are
    /// notified.
    /// </summary>
    public void Update(Action<TextOverlayOptions> action) => TextOverlayOptions = TextOverlayOptions.With(action);

    public void Update(Action<TaggingOptions> action) => TaggingOptions = TaggingOptions.With(action);

    public void Update(Action<ViewOptions> action) => ViewOptions = ViewOptions.With(action);

    public void Update(Action<ControlPanelOptions> action) => ControlPanelOptions = ControlPanelOptions.With(action);

    public void Update(Action<TimelinePanelOptions> action) => TimelinePanelOptions = TimelinePanelOptions.With(action);

    public void Update(Action<ImportOptions> action) => ImportOptions = ImportOptions.With(action);

    public void Update(Action<ExportOptions> action) => ExportOptions = ExportOptions.With(action);

    public void Update(Action<LivePreviewPlayerOptions> action) => LivePreviewPlayerOptions = LivePreviewPlayerOptions.With(action);

    public void Update(Action<InternalInterventionsOptions> action) => InternalInterventionsOptions = InternalInterventionsOptions.With(action);

    public void Update(Action<SlideOptions> action) => SlideOptions = SlideOptions.With(action);

    public void Update(Action<PlaybackOptions> action) => PlaybackOptions = PlaybackOptions.With(action);

    public void Update(Action<CustomActionKeyOptions> action) => CustomActionKeyOptions = CustomActionKeyOptions.With(action);

    public void Update(Action<SacsOptions> action) => SacsOptions = SacsOptions.With(action);

    public void Update(Action<UnseenEditsOptions> action) => UnseenEditsOptions = UnseenEditsOptions.With(action);

    public void Update(Action<GridSortOptions> action) => GridSortOptions = GridSortOptions.With(action);

    public void Update(Action<CustomColorsOptions> action) => CustomColorsOptions = CustomColorsOptions.With(action);

    public void Update(Action<SearchPanelFilterOptions> action) => SearchPanelFilterOptions = SearchPanelFilterOptions.With(action);

    public void Update(Action<GeneralOptions> action) => GeneralOptions = GeneralOptions.With(action);

    #region ForceOfflineSupport
#pragma warning disable CS0067
    public delegate void UpdateDelegate();
    public event UpdateDelegate OnForceOfflineChanged;
#pragma warning restore CS0067
    /// <summary>
    /// Subscribers are only notified when some caller invokes this method. The null-conditional
    /// call makes it a no-op when nobody is subscribed.
    /// </summary>
    public void RaiseForceOfflineChanged() => OnForceOfflineChanged?.Invoke();
    #endregion

    #region Backforward Support
    #pragma warning disable CS0067
    public delegate void UpdateButtonDelegate(ActionKeys buttonNumber);
    /// <summary>
    /// The argument is the ActionKey carried by the assigned operation, not a fixed slot number.
    /// </summary>
    public event UpdateButtonDelegate OnButtonOperationChanged;
    #pragma warning restore CS0067

    private void NotifyBackForwardOperationChanged(ActionKeys buttonNumber) =>
        OnButtonOperationChanged?.Invoke(buttonNumber);
    #endregion

    /// <summary>
    /// These fields are written directly only by LoadDefaultBackForwardButtonsOperations. All other
    /// writes go through the properties so listeners are notified.
    /// </summary>
    private BackForwardOperation _button1NavigationOperation;
    private BackForwardOperation _button2NavigationOperation;
    private BackForwardOperation _button3NavigationOperation;
    private BackForwardOperation _button4NavigationOperation;

    /// <summary>
    /// The setter has no equality check, so assigning an equal or identical operation still updates
    /// the description and raises the event. The value must be non-null, because
    /// HandleNavigationButtonChanged reads value.ActionKey.
    /// </summary>
    public BackForwardOperation Button1NavigationOperation
    {
        get => _button1NavigationOperation;
        set
        {
            _button1NavigationOperation = value;
            HandleNavigationButtonChanged(value);
        }
    }

    /// <summary>
    /// The description is set on the operation's ActionKey before the event fires, so handlers read
    /// the updated text. The key notified comes from the value. Assigning an operation keyed
    /// BackForwardOperationC to Button1NavigationOperation notifies BackForwardOperationC.
    /// </summary>
    private void HandleNavigationButtonChanged(BackForwardOperation value)
    {
        value.ActionKey.SetDescription(BackForwardOperationMappings.GetDescription(value));
        NotifyBackForwardOperationChanged(value.ActionKey);
    }

    public BackForwardOperation Button2NavigationOperation
    {
        get => _button2NavigationOperation;
        set
        {
            _button2NavigationOperation = value;
            HandleNavigationButtonChanged(value);
        }
    }

    public BackForwardOperation Button3NavigationOperation
    {
        get => _button3NavigationOperation;
        set
        {
            _button3NavigationOperation = value;
            HandleNavigationButtonChanged(value);
        }
    }

    public BackForwardOperation Button4NavigationOperation
    {
        get => _button4NavigationOperation;
        set
        {
            _button4NavigationOperation = value;
            HandleNavigationButtonChanged(value);
        }
    }

    /// <summary>
    /// Called only from the constructor. Bypassing the setters here means no description is set and
    /// no event is raised for the initial values.
    /// </summary>
    private void LoadDefaultBackForwardButtonsOperations()
    {
        _button1NavigationOperation = BackForwardOperationMappings.GetBackForwardSecondsOperation(ActionKeys.BackForwardOperationA);
        _button2NavigationOperation = BackForwardOperationMappings.GetBackForwardSecondsOperation(ActionKeys.BackForwardOperationB);
        _button3NavigationOperation = BackForwardOperationMappings.GetBackForwardSecondsOperation(ActionKeys.BackForwardOperationC);
        _button4NavigationOperation = BackForwardOperationMappings.GetBackForwardSecondsOperation(ActionKeys.BackForwardOperationD);
    }

    /// <summary>
    /// Each preset is cloned so the slots never share instances with the static defaults. Going
    /// through the setters raises four OnButtonOperationChanged events, one per button.
    /// </summary>
    public void LoadDefaultSportsButtonsOperations()
    {
        Button1NavigationOperation = AppUserOptionsDefaults.Button1NavigationOperationSportsDefault.Clone();
        Button2NavigationOperation = AppUserOptionsDefaults.Button2NavigationOperationSportsDefault.Clone();
        Button3NavigationOperation = AppUserOptionsDefaults.Button3NavigationOperationSportsDefault.Clone();
        Button4NavigationOperation = AppUserOptionsDefaults.Button4NavigationOperationSportsDefault.Clone();
    }

    /// <summary>
    /// With the baseball presets the buttons become, in order, 3 seconds back, 1 frame back, 1
    /// frame forward and 3 seconds forward, printed by ToString as -3s, -1f, +1f, +3s.
    /// </summary>
    public void LoadDefaultBaseballButtonsOperations()
    {
        Button1NavigationOperation = AppUserOptionsDefaults.Button1NavigationOperationBaseballDefault.Clone();
        Button2NavigationOperation = AppUserOptionsDefaults.Button2NavigationOperationBaseballDefault.Clone();
        Button3NavigationOperation = AppUserOptionsDefaults.Button3NavigationOperationBaseballDefault.Clone();
        Button4NavigationOperation = AppUserOptionsDefaults.Button4NavigationOperationBaseballDefault.Clone();
    }

    /// <summary>
    /// Indexes 0 to 3 map to buttons 1 to 4. A list shorter than four throws
    /// ArgumentOutOfRangeException partway through, after some slots have already changed. Extra
    /// entries are ignored. Entries are not cloned, so the slots keep the caller's instances.
    /// </summary>
    public void SetBackForwardNavigationOperationsList(List<BackForwardOperation> backForwardOperations)
    {
        Button1NavigationOperation = backForwardOperations[0];
        Button2NavigationOperation = backForwardOperations[1];
        Button3NavigationOperation = backForwardOperations[2];
        Button4NavigationOperation = backForwardOperations[3];
    }

    /// <summary>
    /// Read-only aliases. Skip A to D are the same objects as buttons 1 to 4.
    /// </summary>
    public BackForwardOperation SkipAOperation => Button1NavigationOperation;
    public BackForwardOperation SkipBOperation => Button2NavigationOperation;
    public BackForwardOperation SkipCOperation => Button3NavigationOperation;
    public BackForwardOperation SkipDOperation => Button4NavigationOperation;
}
