/*
 * Turns key presses on the attached control into application actions. A static class handler sends
 * every KeyDown and KeyUp on any Control to the HotKeyBehavior attached to it. That behavior
 * passes the event through the KeyboardWatcher and maps it to a HotKey. The HotKeyExecutor then
 * calls back into TryHandleAction, which tries in turn high-priority shared-service actions, an
 * ancestor's key handler (which can claim the key), the source's data context, the attached
 * control's data context and finally the shared service. Focus changes, and window-state changes
 * on windows, reset the watcher so pressed keys do not carry over into the next combination.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Avalonia.Xaml.Interactivity;
using ReactiveUI;
using Serilog;
using Pelberia.Client;
using Pelberia.Client.Controls.Avalonia;
using Pelberia.Client.Skia.Services;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.View.Infrastructure.Behaviors;
using Pelberia.Editor.View.Telemetry;
using Pelberia.Themes.Avalonia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Pelberia.Client.Telemetry;

namespace Pelberia.Editor.View.Behaviors
{
    public class HotKeyBehavior : Behavior<Control>
    {
        /// <summary>
        /// Holds the focus and window-state subscriptions; RegisterHandlers recreates it and
        /// detaching disposes it.
        /// </summary>
        CompositeDisposable _subscriptions = null;
        readonly IAppActionService _appActionService;
        readonly IEventManager _eventManager;
        readonly HotKeyExecutor _hotKeyExecutor;
        readonly KeyboardWatcher _keyboardWatcher;
        readonly IUserContext _userContext;
        /// <summary>
        /// Called after each successful execution; the internal constructor can replace it,
        /// otherwise it is LogExecuted.
        /// </summary>
        readonly Action<ActionKeys, HotKey> _logExecuted;

        /// <summary>
        /// Resolves its services from the DependencyResolver; in the designer it returns early and
        /// leaves every service null.
        /// </summary>
        public HotKeyBehavior()
        {
            if (global::Avalonia.Controls.Design.IsDesignMode) return;
            _appActionService = DependencyResolver.Get<IAppActionService>();
            _eventManager = DependencyResolver.Get<IEventManager>();
            _userContext = DependencyResolver.Get<IUserContext>();
            _keyboardWatcher = DependencyResolver.Get<KeyboardWatcher>();
            _hotKeyExecutor = new HotKeyExecutor(_appActionService);
            _logExecuted = LogExecuted;
        }

        /// <summary>
        /// Takes its collaborators directly; without an executor or logger it builds a
        /// HotKeyExecutor over the given action service and uses LogExecuted.
        /// </summary>
        internal HotKeyBehavior(
            IAppActionService appActionService,
            IEventManager eventManager,
            IUserContext userContext,
            KeyboardWatcher keyboardWatcher,
            HotKeyExecutor hotKeyExecutor = null,
            Action<ActionKeys, HotKey> logExecuted = null)
        {
            _appActionService = appActionService;
            _eventManager = eventManager;
            _userContext = userContext;
            _keyboardWatcher = keyboardWatcher;
            _hotKeyExecutor = hotKeyExecutor ?? new HotKeyExecutor(appActionService);
            _logExecuted = logExecuted ?? LogExecuted;
        }

        /// <summary>
        /// Set on an element whose own key handling should come first: WillBeHandledByAncestor
        /// finds the nearest element carrying it and lets it claim the key.
        /// </summary>
        public static readonly AttachedProperty<IWillHandleKey> KeyHandlerProperty =
            AvaloniaProperty.RegisterAttached<HotKeyBehavior, Control, IWillHandleKey>("KeyHandler");

        public static void SetKeyHandler(AvaloniaObject element, IWillHandleKey value)
            => element.SetValue(KeyHandlerProperty, value);

        public static IWillHandleKey GetKeyHandler(AvaloniaObject element)
            => element.GetValue(KeyHandlerProperty);

        /// <summary>
        /// False when the control has no handler attached.
        /// </summary>
        private static bool WillHandleKey(KeyEventArgs e, Control control) 
            => GetKeyHandler(control)?.WillHandleKey(e, control) ?? false;

        /// <summary>
        /// Registered once for the type, so key events on every Control reach the behavior attached
        /// to it, if any. KeyDown listens with handledEventsToo, so events a child already handled
        /// still arrive and can be let through by a permit. KeyUp uses the default routing and
        /// skips handled events.
        /// </summary>
        static HotKeyBehavior()
        {
            InputElement.KeyDownEvent.AddClassHandler<Control>(
                (x, e) => AvaloniaExtensions.GetBehavior<HotKeyBehavior>(x)?.OnKeyDown(e),
                RoutingStrategies.Direct | RoutingStrategies.Bubble,
                handledEventsToo: true);

            InputElement.KeyUpEvent.AddClassHandler<Control>(
                (x, e) => AvaloniaExtensions.GetBehavior<HotKeyBehavior>(x)?.OnKeyUp(e));
        }
        private static bool HasKeyHandler(Visual visual) => visual is Control control && GetKeyHandler(control) != null;

        /// <summary>
        /// A key-down that was already handled elsewhere is ignored unless a permit allows it. The
        /// handled flag is then copied from the watcher's processed event after the hotkey lookup.
        /// </summary>
        void OnKeyDown(KeyEventArgs e)
        {
            if (e.Handled && !IsHandledKeyDownGranted(e))
                return;

            var processedKey = _keyboardWatcher.ProcessKeyDown(e);
            OnKey(processedKey);
            e.Handled = processedKey.Handled;
        }

        bool IsHandledKeyDownGranted(KeyEventArgs e) => _handledKeyDownGrants.Any(handledKeyGrant => handledKeyGrant.IsAllowed(e));

        /// <summary>
        /// Key-ups go through the same lookup but always leave the event unhandled, so other
        /// listeners still see the release.
        /// </summary>
        void OnKeyUp(KeyEventArgs e)
        {
            var processedKey = _keyboardWatcher.ProcessKeyUp(e);
            OnKey(processedKey);
            e.Handled = false;
        }

        /// <summary>
        /// The combination from the previous key event; on a key-up it is replayed with the key-up
        /// flag set.
        /// </summary>
        HotKey _lastKey = HotKey.None;

        /// <summary>
        /// Permits that let an already-handled key-down still be processed; by default the list
        /// holds only the DataGrid permit.
        /// </summary>
        readonly List<HotKeyBehaviorUtils.HandledKeyDownPermit> _handledKeyDownGrants = new() { new HotKeyBehaviorUtils.DataGridHandledKeyPermit() };

        /// <summary>
        /// When true and KeysWhitelist is set, only listed actions may run; a null list allows
        /// every action.
        /// </summary>
        public bool UseKeyWhitelist { get; set; }
        public IEnumerable<ActionKeys> KeysWhitelist { get; set; }

        /// <summary>
        /// Gates both the high-priority call and the last fallback call on the shared
        /// IAppActionService.
        /// </summary>
        public static readonly StyledProperty<bool> ForwardToSharedServiceProperty =
            AvaloniaProperty.Register<HotKeyBehavior, bool>(nameof(ForwardToSharedService));

        public bool ForwardToSharedService
        {
            get => GetValue(ForwardToSharedServiceProperty);

            set => SetValue(ForwardToSharedServiceProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            RegisterHandlers();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            UnregisterHandlers();
        }

        /// <summary>
        /// Disposes any earlier subscriptions first, so attaching again does not stack handlers.
        /// </summary>
        private void RegisterHandlers()
        {
            var element = AssociatedObject;
            if (element == null)
                return;

            _subscriptions?.Dispose();
            _subscriptions = [];

            Observable.FromEventPattern<GotFocusEventArgs>(
                    h => element.GotFocus += h,
                    h => element.GotFocus -= h)
                .Subscribe(_ => ResetKeyboardWatcher())
                .DisposeWith(_subscriptions);

            Observable.FromEventPattern<RoutedEventArgs>(
                    h => element.LostFocus += h,
                    h => element.LostFocus -= h)
                .Subscribe(_ => ResetKeyboardWatcher())
                .DisposeWith(_subscriptions);

            // Only windows also reset the watcher when minimized, maximized or restored.
            if (AssociatedObject is not Window window)
                return;

            window
                .WhenAnyValue(w => w.WindowState)
                .Subscribe(state => ResetKeyboardWatcher())
                .DisposeWith(_subscriptions);
        }

        private void UnregisterHandlers() => _subscriptions?.Dispose();

        private void ResetKeyboardWatcher()
        {
            // Null in design mode, hence the null check.
            _keyboardWatcher?.Reset();
        }

        /// <summary>
        /// Example: after Ctrl+S, releasing S first rebuilds Ctrl+S as a key-up hotkey from
        /// _lastKey and executes it; the release hotkey itself runs only if that replay did not
        /// handle the event.
        /// </summary>
        void OnKey(KeyEventArgsEx e)
        {
            var hotKey = AvaloniaKeyMap.ToHotKey(e, e.IsKeyUp, e.IsRepeat, e.AllPressedKeys);

            if (hotKey.IsKeyUp)
            {
                var lastKey = new HotKey(_lastKey.Modifiers, _lastKey.Key, true, false, _lastKey.AllPressedKeys);
                OnKey(lastKey, e);
            }

            // no other key combo used, try to invoke hotkey function 
            if (!e.Handled)
            {
                OnKey(hotKey, e);
            }
            // Stored even when the key was handled, so the next key-up replays this combination.
            _lastKey = hotKey;
        }

        void OnKey(HotKey hotKey, KeyEventArgsEx e)
        {
            HandleKey(hotKey, e);
        }

        /// <summary>
        /// Internal so it can be driven directly with a HotKey; the executor gets a callback bound
        /// to this event and reports a result.
        /// </summary>
        internal void HandleKey(HotKey originalHotKey, KeyEventArgs e)
        {
            // Any result other than None marks the key handled.
            if (_hotKeyExecutor.Execute(originalHotKey, HandleKeyAction(e)) != HotKeyExecutionResult.None)
            {
                e.Handled = true;
            }
        }

        HotKeyExecutor.HandleHotKeyDelegate HandleKeyAction(KeyEventArgs e) =>
            (action, hotKey) => TryHandleAction(action, hotKey, e);
           

        /// <summary>
        /// Stops at the first step that takes the action and sets e.Handled there. The ancestor
        /// check comes after the high-priority step, so high-priority actions run even inside a
        /// control with its own key handler, while the later steps give way to that handler.
        /// Exceptions from any target are logged and reported as not handled.
        /// </summary>
        internal bool TryHandleAction(ActionKeys action, HotKey hotKey, KeyEventArgs e)
        {
            if (!CanHandleAction(action, hotKey, e))
                return false;

            try
            {
                if (TryExecuteHighPriorityAction(action, hotKey))
                {
                    e.Handled = true;
                    return true;
                }

                if (WillBeHandledByAncestor(e))
                    return false;

                if (TryExecuteTarget((e.Source as Control)?.DataContext as IAppActionTarget, action, hotKey))
                {
                    e.Handled = true;
                    return true;
                }

                // Falls back to the behavior's own control when the source's data context is
                // missing or does not take the action.
                if (TryExecuteTarget(AssociatedObject?.DataContext as IAppActionTarget, action, hotKey))
                {
                    e.Handled = true;
                    return true;
                }

                if (TryExecuteSharedService(action, hotKey))
                {
                    e.Handled = true;
                    return true;
                }
               
                return false;
            }
            catch (Exception exception)
            {
                Log.Warning(
                    exception,
                    "Error while trying to execute action: {Description} using hotkey: {HotKey}",
                    action.Description(),
                    hotKey);
                return false;
            }
        }

        /// <summary>
        /// A None hotkey, a TextBox source (except for the decision-level actions) or a whitelist
        /// rejection ends processing before any target is tried.
        /// </summary>
        bool CanHandleAction(ActionKeys action, HotKey hotKey, KeyEventArgs e)
            => !hotKey.IsNone && IsAcceptedSource(action, e) && IsAllowedByWhitelist(action);

        bool IsAllowedByWhitelist(ActionKeys action)
            => !UseKeyWhitelist || KeysWhitelist is null || KeysWhitelist.Contains(action);

        bool TryExecuteHighPriorityAction(ActionKeys action, HotKey hotKey)
        {
            if (!ForwardToSharedService || !_appActionService.ExecuteHighPriority(action, hotKey))
                return false;

            // Logged with ActionKeys.None in place of the action.
            _logExecuted.Invoke(ActionKeys.None, hotKey);
            return true;
        }

        /// <summary>
        /// Walks from the event source up through its visual ancestors to the nearest control with
        /// a KeyHandler attached. Only that nearest one is asked, so an outer handler is never
        /// consulted once an inner one exists.
        /// </summary>
        static bool WillBeHandledByAncestor(KeyEventArgs e)
        {
            var customHandler = (e.Source as Visual)
                ?.GetSelfAndVisualAncestors()
                .FirstOrDefault(HasKeyHandler);

            return customHandler is not null && WillHandleKey(e, customHandler as Control);
        }

        bool TryExecuteTarget(IAppActionTarget target, ActionKeys action, HotKey hotKey)
        {
            if (target is null || !target.Execute(action, hotKey))
                return false;

            _logExecuted.Invoke(action, hotKey);
            return true;
        }

        bool TryExecuteSharedService(ActionKeys action, HotKey hotKey)
        {
            if (!ForwardToSharedService || !_appActionService.Execute(action, hotKey))
                return false;

            _logExecuted.Invoke(action, hotKey);
            return true;
        }

        /// <summary>
        /// Records a telemetry usage entry tagged with the user id and team name, each falling back
        /// to "unknown", and publishes a status message naming the action and hotkey.
        /// </summary>
        void LogExecuted(ActionKeys action, HotKey hotKey)
        {
            var userId = _userContext.Current.UserId ?? "unknown";
            var teamName = _userContext.Current.AssignedTeam?.Name ?? "unknown";
            OpenTelemetryClient.Instance.Meter.AddHotKeyUsage(action, hotKey, userId, teamName);
            _eventManager.GetEvent<StatusInfoEvent>().Publish(new StatusInfoEventArgs
            {
                InfoMessage = $"action executed: {action.Description().AppendIfNotNullOrEmpty(", ")}hotkey: {hotKey}"
            });
        }


        /// <summary>
        /// Keys typed in a TextBox are left to it, except for the two decision-level actions, which
        /// run from any source.
        /// </summary>
        bool IsAcceptedSource(ActionKeys action, KeyEventArgs e) => action switch
        {
            ActionKeys.INCREMENT_USER_DECISION_LEVEL or ActionKeys.DECREMENT_USER_DECISION_LEVEL => true,
            _ => e.Source is not TextBox,
        };
    }
}
