/*
 * Turns a hotkey's key-down and key-up into either a short-press action or a hold whose speed
 * rises in stages. A press records the action as pending and arms a one-shot timer for 300 ms; a
 * release before the timer fires runs the profile's short press. When the timer fires, its
 * callback goes to the dispatcher. There the pending action becomes held and the tier-1 speed
 * action starts; if the profile allows, the timer is armed again for the remaining 1700 ms to
 * switch to tier 2. Releasing a held key sends a key-up for the running speed action. Each
 * action's behavior comes from the profile dictionary passed in.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Client.Skia.Services;

namespace Pelberia.Editor.Services
{
    /// <summary>
    /// Both thresholds count from key-down, so tier 2 starts 1700 ms after tier 1.
    /// </summary>
    public static class PressAndHoldHotKeyTiming
    {
        public static readonly TimeSpan HoldTier1Threshold = TimeSpan.FromMilliseconds(300);
        public static readonly TimeSpan HoldTier2Threshold = TimeSpan.FromMilliseconds(2000);
    }

    /// <summary>
    /// Describes how one trigger key behaves; the coordinator looks the profile up by action.
    /// </summary>
    public sealed class PressAndHoldActionProfile
    {
        public required ActionKeys Trigger { get; init; }
        public ActionKeys ShortPressAction { get; init; }
        public Action? ShortPressCallback { get; init; }
        /// <summary>
        /// Called with 1 for the first hold stage and 2 for the second.
        /// </summary>
        public required Func<int, ActionKeys> GetHoldSpeedAction { get; init; }
        public required bool SupportsHoldTier2 { get; init; }

        /// <summary>
        /// A callback takes precedence over ShortPressAction. With neither set, a short press does
        /// nothing.
        /// </summary>
        public void ExecuteShortPress(IAppActionService appActionService)
        {
            if (ShortPressCallback != null)
            {
                ShortPressCallback();
                return;
            }

            if (ShortPressAction != ActionKeys.None)
            {
                appActionService.Execute(ShortPressAction, HotKey.None);
            }
        }

        /// <summary>
        /// The coordinator upgrades to tier 2 only while the current speed is one of these two, so
        /// a tier-1 action outside them never escalates.
        /// </summary>
        public static bool IsTier1HoldSpeed(ActionKeys speedAction) =>
            speedAction == ActionKeys.ScanForward || speedAction == ActionKeys.ScanReverse;

        /// <summary>
        /// Tier 1 gives the normal scan; every other value, including 0 or 3, gives the fast scan.
        /// </summary>
        public static ActionKeys GetForwardHoldSpeedAction(int tier) => tier switch
        {
            1 => ActionKeys.ScanForward,
            _ => ActionKeys.ScanForwardFast
        };

        public static ActionKeys GetReverseHoldSpeedAction(int tier) => tier switch
        {
            1 => ActionKeys.ScanReverse,
            _ => ActionKeys.ScanReverseFast
        };
    }

    public sealed class PressAndHoldHotKeyCoordinator
    {
        private readonly IAppActionService _appActionService;
        private readonly IDispatcher _dispatcher;
        private readonly ITimer _holdTimer;
        private readonly IReadOnlyDictionary<ActionKeys, PressAndHoldActionProfile> _profiles;
        /// <summary>
        /// Guards the three state fields and the timer changes so that each transition happens as
        /// one step.
        /// </summary>
        private readonly object _sync = new object();

        /// <summary>
        /// Action that is pressed but has not yet passed the tier-1 threshold.
        /// </summary>
        private ActionKeys _pendingAction;
        /// <summary>
        /// Action whose hold has started; cleared on its release or by a new press.
        /// </summary>
        private ActionKeys _heldAction;
        /// <summary>
        /// Speed action currently running, which must be sent as a key-up when the hold ends.
        /// </summary>
        private ActionKeys _activeHoldSpeedAction;

        public PressAndHoldHotKeyCoordinator(
            IAppActionService appActionService,
            TimeProvider timeProvider,
            IDispatcher dispatcher,
            IReadOnlyDictionary<ActionKeys, PressAndHoldActionProfile> profiles)
        {
            _appActionService = appActionService ?? throw new ArgumentNullException(nameof(appActionService));
            _dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
            _profiles = profiles ?? throw new ArgumentNullException(nameof(profiles));
            ArgumentNullException.ThrowIfNull(timeProvider);

            // An infinite due time and period leave the timer idle until a press arms it.
            _holdTimer = timeProvider.CreateTimer(
                OnHoldTimerElapsed,
                null,
                Timeout.InfiniteTimeSpan,
                Timeout.InfiniteTimeSpan);
        }

        public bool Handle(ActionKeys action, HotKey key)
        {
            // Returning false lets the caller handle actions that have no press-and-hold profile.
            if (!_profiles.ContainsKey(action))
            {
                return false;
            }

            if (key.IsKeyUp)
            {
                return ExecuteRelease(action);
            }

            // Auto-repeat key-downs are consumed without rearming the timer, so holding a key does
            // not restart the 300 ms count.
            if (!key.IsRepeat)
            {
                StartPress(action);
            }

            return true;
        }

        /// <summary>
        /// A new press replaces any earlier press or hold. Pressing FastForward while Rewind is
        /// held stops Rewind's speed action. Rewind's later release then finds it neither held nor
        /// pending and does nothing.
        /// </summary>
        private void StartPress(ActionKeys action)
        {
            ActionKeys activeSpeedToStop;

            lock (_sync)
            {
                activeSpeedToStop = _activeHoldSpeedAction;
                _heldAction = ActionKeys.None;
                _activeHoldSpeedAction = ActionKeys.None;
                _pendingAction = action;
                _holdTimer.Change(
                    PressAndHoldHotKeyTiming.HoldTier1Threshold,
                    Timeout.InfiniteTimeSpan);
            }

            // StopHold runs outside the lock, so the action service is never called while the lock
            // is held.
            if (activeSpeedToStop != ActionKeys.None)
            {
                StopHold(activeSpeedToStop);
            }
        }

        private bool ExecuteRelease(ActionKeys action)
        {
            if (!_profiles.TryGetValue(action, out var profile))
            {
                return false;
            }

            bool isHold;
            ActionKeys speedToStop = ActionKeys.None;

            lock (_sync)
            {
                // Disarming first stops the timer from firing again for this press. A callback
                // already handed to the dispatcher finds the state cleared below and does nothing.
                _holdTimer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);

                isHold = _heldAction == action;
                if (isHold)
                {
                    speedToStop = _activeHoldSpeedAction;
                    _heldAction = ActionKeys.None;
                    _activeHoldSpeedAction = ActionKeys.None;
                }
                else if (_pendingAction == action)
                {
                    _pendingAction = ActionKeys.None;
                }
                else
                {
                    // A release whose press was replaced still counts as handled, with no action
                    // taken.
                    return true;
                }
            }

            // For example, Rewind released after 200 ms is still pending, so its short press runs.
            // Released after 1000 ms it is held, so its tier-1 speed action gets a key-up.
            if (isHold)
            {
                StopHold(speedToStop);
            }
            else
            {
                profile.ExecuteShortPress(_appActionService);
            }

            return true;
        }

        private void OnHoldTimerElapsed(object? state)
        {
            // The timer fires on a timer thread, so state changes and speed actions are moved onto
            // the dispatcher.
            _dispatcher.BeginInvoke(ApplyHoldTimerElapsed);
        }

        private void ApplyHoldTimerElapsed()
        {
            ActionKeys speedAction = ActionKeys.None;

            lock (_sync)
            {
                // First firing: the pending action becomes held and tier 1 starts.
                if (_pendingAction != ActionKeys.None &&
                    _profiles.TryGetValue(_pendingAction, out var profile))
                {
                    _heldAction = _pendingAction;
                    _pendingAction = ActionKeys.None;
                    _activeHoldSpeedAction = profile.GetHoldSpeedAction(1);

                    if (profile.SupportsHoldTier2)
                    {
                        // Armed again for 2000 - 300 = 1700 ms, so tier 2 begins 2000 ms after
                        // key-down.
                        _holdTimer.Change(
                            PressAndHoldHotKeyTiming.HoldTier2Threshold -
                                PressAndHoldHotKeyTiming.HoldTier1Threshold,
                            Timeout.InfiniteTimeSpan);
                    }
                    else
                    {
                        _holdTimer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
                    }

                    speedAction = _activeHoldSpeedAction;
                }
                else if (_heldAction != ActionKeys.None &&
                         _profiles.TryGetValue(_heldAction, out var heldProfile) &&
                         PressAndHoldActionProfile.IsTier1HoldSpeed(_activeHoldSpeedAction))
                {
                    // Second firing: a held tier-1 hold moves to tier 2 and the timer stays
                    // disarmed, so no further stage follows.
                    _activeHoldSpeedAction = heldProfile.GetHoldSpeedAction(2);
                    _holdTimer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
                    speedAction = _activeHoldSpeedAction;
                }
            }

            // The service is called outside the lock, and nothing is sent if neither branch
            // applied.
            if (speedAction != ActionKeys.None)
            {
                _appActionService.Execute(speedAction, HotKey.None);
            }
        }

        private void StopHold(ActionKeys speedAction)
        {
            if (speedAction == ActionKeys.None)
            {
                return;
            }

            // The stop is the same speed action sent again with a key-up hotkey.
            _appActionService.Execute(speedAction, HotKey.None.WithKeyUp());
        }
    }
}
