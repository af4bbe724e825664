/*
 * Builds tooltip text for editor buttons on each read, from a fixed label plus the shortcut text
 * that the app action service reports for the matching action. Nothing is cached: every getter
 * queries the service or the current options again, so a refresh only needs a property-change
 * notification. Two sources raise those notifications. A hotkeys-updated event from the event
 * manager refreshes every listed property, and the options' button-operation event refreshes a
 * single skip button. Both hand the notification to the dispatcher, and Dispose detaches both
 * sources.
 */
using System;
using System.Reactive.Disposables;
using ReactiveUI;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.Services
{
    /// <summary>
    /// Bindable through ReactiveObject change notifications, so a view reads a getter again when
    /// that property's name is raised.
    /// </summary>
    public class AppActionToolTipProvider : ReactiveObject, IAppActionToolTipProvider
    {
        private readonly IDispatcher _dispatcher;
        private readonly IEventManager _eventManager;
        private readonly IOptionsProvider _options;
        private readonly IAppActionService _appActionService;

        /// <summary>
        /// Holds the hotkeys-updated subscription so that Unsubscribe can release it in one call.
        /// </summary>
        private CompositeDisposable _subscriptions = new CompositeDisposable();

        public AppActionToolTipProvider(
            IEventManager eventManager, 
            IOptionsProvider optionsProvider, 
            IDispatcher dispatcher,
            IAppActionService appActionService)
        {
            _dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
            _eventManager = eventManager ?? throw new ArgumentNullException(nameof(eventManager));
            _options = optionsProvider ?? throw new ArgumentNullException(nameof(optionsProvider));
            _appActionService = appActionService ?? throw new ArgumentNullException(nameof(appActionService));

            // Subscribing in the constructor means the provider listens from creation until
            // Dispose.
            Subscribe();
        }

        /// <summary>
        /// The template's {0} receives whatever GetDescription returns for the key, so the shortcut
        /// text lands directly after the label.
        /// </summary>
        public string PlayPause => GetToolTip("Play/Pause{0}", ActionKeys.PlayPause);
        /// <summary>
        /// Rewind and FastForward use no template: the label comes from the key's own Description()
        /// and the shortcut text is appended to it.
        /// </summary>
        public string Rewind => GetPressAndHoldToolTip(ActionKeys.Rewind);
        public string FastForward => GetPressAndHoldToolTip(ActionKeys.FastForward);
        /// <summary>
        /// Fixed text with no shortcut, which is why UpdateAllToolTips never refreshes it.
        /// </summary>
        public string SetRate => "Set rate";
        public string Prev => GetToolTip("Previous Clip{0}", ActionKeys.Prev);
        public string Next => GetToolTip("Next Clip{0}", ActionKeys.Next);
        public string Replay => GetToolTip("Replay{0}", ActionKeys.Replay);
        public string SlowMotion => GetToolTip("Slow motion{0}", ActionKeys.SlowMotion);

        /// <summary>
        /// The label comes from the jump operation configured for the button. It changes when
        /// shortcuts are rebound and when that operation is reconfigured.
        /// </summary>
        public string SkipButton1 => GetToolTip(this._options.Current.Button1NavigationOperation, ActionKeys.SkipButton1);
        public string SkipButton2 => GetToolTip(this._options.Current.Button2NavigationOperation, ActionKeys.SkipButton2);
        public string SkipButton3 => GetToolTip(this._options.Current.Button3NavigationOperation, ActionKeys.SkipButton3);
        public string SkipButton4 => GetToolTip(this._options.Current.Button4NavigationOperation, ActionKeys.SkipButton4);
        public string AddClipToEdit => GetToolTip("Add clip to target{0}", ActionKeys.AddClipToEdit);
        public string SetNewInPoint => GetToolTip("Trim start point{0}", ActionKeys.SetNewInPoint);
        public string SetNewOutPoint => GetToolTip("Trim end point{0}", ActionKeys.SetNewOutPoint);

        /// <summary>
        /// Names both clip-mode keys in one tooltip, using only the first raw description of each.
        /// </summary>
        public string ToggleNewClip => GetToolTipForPrimaryKeys(
            "Start/Stop new clip ({0}/{1})",
            ActionKeys.ToggleClip1Mode,
            ActionKeys.ToggleClip2Mode);

        public string DisplayTrims => GetToolTip("Media mode{0}", ActionKeys.DisplayTrims);
        public string FullScreen => GetToolTip("Full screen{0}", ActionKeys.ToggleFullScreen);
        /// <summary>
        /// FullScreen and ExitFullScreen share one action key, so both show the same shortcut; the
        /// two theater-mode properties work the same way.
        /// </summary>
        public string ExitFullScreen => GetToolTip("Exit full screen{0}", ActionKeys.ToggleFullScreen);
        public string AddTextSlide => GetToolTip("Add title slide{0}", ActionKeys.AddTextSlide);
        public string Delete => GetToolTip("Delete{0}", ActionKeys.DeleteSelection);
        public string Paste => GetToolTip("Paste from clipboard{0}", ActionKeys.PasteFromClipboard);
        public string TheaterMode => GetToolTip("Theater mode{0}", ActionKeys.ToggleTheaterMode);
        public string ExitTheaterMode => GetToolTip("Exit theater mode{0}", ActionKeys.ToggleTheaterMode);
        public string FlagClip => GetToolTip("Flag clip{0}", ActionKeys.FlagClip);
        public string AddTimelineBookmark => GetToolTip("Add timeline bookmark{0}", ActionKeys.AddSequenceBookmark);
        public string AddTimelineSegment => GetToolTip("Add timeline segment{0}", ActionKeys.AddSequenceSegment);
        public string SimpleTextOverlay => GetToolTip("Add text overlay{0}", ActionKeys.SimpleTextOverlay);
        public string Stopwatch => GetToolTip("Stopwatch{0}", ActionKeys.Stopwatch);
        public string NewMessage => GetToolTip("New message...{0}", ActionKeys.NewMessage);

        public string NewLiveCapture => GetToolTip("New live capture...{0}", ActionKeys.NewLiveCapture);

        public string ImportVideo => GetToolTip("Import video...{0}", ActionKeys.ImportVideo);

        public string ZoomToFit => GetToolTip("Zoom to fit{0}", ActionKeys.ZoomToFit);

        public string ZoomTo100 => GetToolTip("Zoom to 100%{0}", ActionKeys.ZoomTo100);

        private void Subscribe()
        {
            // PublisherThread runs the handler on whichever thread published the event, which is
            // why UpdateAllToolTips goes through the dispatcher.
            _subscriptions.Add(_eventManager.GetEvent<HotKeysUpdatedEvent>()
                .Subscribe(UpdateAllToolTips, ThreadOption.PublisherThread));

            // Removing before adding keeps the handler attached at most once, even if Subscribe
            // runs again.
            _options.Current.OnButtonOperationChanged -= Options_OnButtonOperationChanged;
            _options.Current.OnButtonOperationChanged += Options_OnButtonOperationChanged;
        }

        private void Unsubscribe()
        {
            // Disposes only the event subscription; Dispose detaches the options handler
            // separately.
            _subscriptions.Dispose();
        }

        /// <summary>
        /// string.Format fills {0}. A template without that placeholder would drop the shortcut
        /// text.
        /// </summary>
        private string GetToolTip(string template, ActionKeys key)
        {
            return string.Format(template, _appActionService.GetDescription(key));
        }

        private string GetPressAndHoldToolTip(ActionKeys key)
        {
            return key.Description() + _appActionService.GetDescription(key);
        }

        /// <summary>
        /// Item1 of each tuple fills {0} and {1} in order, so key1's text goes in the first slot.
        /// </summary>
        private string GetToolTipForPrimaryKeys(string template, ActionKeys key1, ActionKeys key2)
        {
            var raw1 = _appActionService.GetRawDescriptions(key1).Item1;
            var raw2 = _appActionService.GetRawDescriptions(key2).Item1;
            return string.Format(template, raw1, raw2);
        }

        /// <summary>
        /// The operation object is interpolated through its own string form. Frames selects the
        /// word "frames", and any other unit gives "seconds". For example, a Frames operation
        /// yields "Jump " + its text + " frames" + the shortcut text.
        /// </summary>
        private string GetToolTip(BackForwardOperation secondsOperation, ActionKeys key)
        {
            var operation =
                secondsOperation.Unit == BackForwardUnit.Frames ?
                    $"{secondsOperation} frames" :
                    $"{secondsOperation} seconds";

            return "Jump " + operation + _appActionService.GetDescription(key);
        }

        /// <summary>
        /// Public so it can serve as the event handler; the args are not used.
        /// </summary>
        public void UpdateAllToolTips(EventArgs args)
        {
            // Must list every shortcut-bearing property; one left out keeps showing its old
            // shortcut after a rebinding. SetRate is not in this list.
            var actionPropNames = new[] {
                nameof(PlayPause),
                nameof(Rewind),
                nameof(FastForward),
                nameof(Prev),
                nameof(Next),
                nameof(Replay),
                nameof(SlowMotion),
                nameof(SkipButton1),
                nameof(SkipButton2),
                nameof(SkipButton3),
                nameof(SkipButton4),
                nameof(AddClipToEdit),
                nameof(AddTextSlide),
                nameof(SetNewInPoint),
                nameof(SetNewOutPoint),
                nameof(ToggleNewClip),
                nameof(Delete),
                nameof(DisplayTrims),
                nameof(FullScreen),
                nameof(ExitFullScreen),
                nameof(TheaterMode),
                nameof(ExitTheaterMode),
                nameof(FlagClip),
                nameof(AddTimelineBookmark),
                nameof(AddTimelineSegment),
                nameof(SimpleTextOverlay),
                nameof(Stopwatch),
                nameof(NewMessage),
                nameof(Paste),
                nameof(NewLiveCapture),
                nameof(ImportVideo),
                nameof(ZoomToFit),
                nameof(ZoomTo100)
            };

            // Raising is deferred to the dispatcher because the event can arrive on a non-UI
            // thread.
            _dispatcher.BeginInvoke(() =>
            {
                this.RaisePropertyChanged(actionPropNames);
            });
        }

        private void Options_OnButtonOperationChanged(ActionKeys key)
        {
            // Keys other than the four skip buttons fall through the switch and raise nothing.
            _dispatcher.BeginInvoke(() =>
            {
                switch (key)
                {
                    case ActionKeys.SkipButton1:
                        this.RaisePropertyChanged(nameof(SkipButton1));
                        break;
                    case ActionKeys.SkipButton2:
                        this.RaisePropertyChanged(nameof(SkipButton2));
                        break;
                    case ActionKeys.SkipButton3:
                        this.RaisePropertyChanged(nameof(SkipButton3));
                        break;
                    case ActionKeys.SkipButton4:
                        this.RaisePropertyChanged(nameof(SkipButton4));
                        break;
                }
            });
        }

        /// <summary>
        /// Detaches both notification sources so neither one calls into this provider after
        /// disposal.
        /// </summary>
        public void Dispose()
        {
            if (_eventManager != null)
            {
                Unsubscribe();
            }
            if (_options != null)
            {
                _options.Current.OnButtonOperationChanged -= Options_OnButtonOperationChanged;
            }            
        }
    }
}
