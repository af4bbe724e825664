/*
 * Builds one SlideRowViewModel per customer clip state and hands it editor services received
 * through the constructor. The row's duration comes from the clip's own playback range timings
 * when a duration is set there. Otherwise it falls back to a default from the current slide
 * options, chosen by whether the clip is a group.
 */
using Pelberia.Editor.Infrastructure.Content;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Sport;
using Pelberia.Editor.Services.Tagging;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using LanvaLix.Editor;
using Pelberia.Data;

namespace Pelberia.Editor.ViewModel.Services;

public class SlideRowViewModelFactory
{
    private readonly IOptionsProvider _options;
    private readonly IEventManager _events;
    private readonly IStorageLocator _storageLocator;
    private readonly IDispatcher _dispatcher;
    private readonly IUserContext _user;
    private readonly IAppConfigurationService _appConfigurationService;
    private readonly IMvvmManager _mvvmManager;
    private readonly ITaggingCommander _taggingCommander;
    private readonly IClipTrimService _clipTrimService;

    public SlideRowViewModelFactory(
        IOptionsProvider optionsProvider,
        IUserContext user,
        IEventManager events,
        IStorageLocator storageLocator,
        IDispatcher dispatcher,
        IAppConfigurationService appConfigurationService,
        IMvvmManager mvvmManager,
        ITaggingCommander taggingCommander,
        IClipTrimService clipTrimService)
    {
        _options = optionsProvider;
        _events = events;
        _storageLocator = storageLocator;
        _dispatcher = dispatcher;
        _appConfigurationService = appConfigurationService;
        _mvvmManager = mvvmManager;
        _taggingCommander = taggingCommander;
        _clipTrimService = clipTrimService;
        _user = user;
    }

    /// <summary>
    /// Each call builds a new view model and caches nothing, so two calls with the same clip state
    /// give two separate rows.
    /// </summary>
    public SlideRowViewModel Create(CustomerClipState clipState)
    {
        var p = new SlidePlaybackRangeTimings(clipState);

        var duration = p.GetPlaybackDuration();
        // When no duration is set, the value read above is replaced by the configured default. The
        // options are read on each call, so later changes apply to new rows.
        if (!p.IsDurationSet())
            duration = _options.Current.SlideOptions.GetDuration(clipState.Data.CustomerClip.IsGroup);

        // The sports content provider is fetched for the current user on every call, not stored in
        // a field.
        return new SlideRowViewModel(
            clipState,
            SportsContentProviderFactory.Get(_user),
            duration,
            _events,
            _storageLocator,
            _dispatcher,
            _appConfigurationService,
            _clipTrimService);
    }
}
