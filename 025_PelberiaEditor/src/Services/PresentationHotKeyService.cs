/*
 * Turns three presentation hotkeys into either a short-press action or playback-speed actions that
 * escalate while the key is held. A key-down arms a one-shot timer. A release before it fires runs
 * the mapped short-press action. Otherwise the tick, marshalled onto the dispatcher, marks the key
 * held, starts a tier-1 speed action and, for the forward and backward keys, rearms for a tier-2
 * upgrade. Releasing a held key resends its active speed action with a key-up flag. The pending,
 * held and active-speed fields are shared by the input and timer paths and change only under
 * _sync.
 */
using System;
using System.Threading;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Client.Skia.Services;

namespace Pelberia.Editor.Services
{
    public partial class PresentationHotKeyService : ServiceBase, IAppActionTarget
    {
        /// <summary>
        /// Both times are measured from key-down: 300 ms enters tier 1 and 2000 ms reaches tier 2.
        /// </summary>
        private static readonly TimeSpan HoldTier1Threshold = TimeSpan.FromMilliseconds(300);
        private static readonly TimeSpan HoldTier2Threshold = TimeSpan.FromMilliseconds(2000);

        public bool Execute(ActionKeys action, HotKey key)
        {
            // Returning false leaves every other action for other targets.
            if (action is not (ActionKeys.HandPickPresentationFaster or ActionKeys.HandPickPresentationSlower or ActionKeys.HandPickPresentationFastBackward))
            {
                return false;
            }

            if (key.IsKeyUp)
            {
                return ExecuteRelease(action);
            }

            // Auto-repeat key-downs are consumed without rearming, so the hold clock keeps running
            // from the first press.
            if (!key.IsRepeat)
            {
                StartPress(action);
            }

            return true;
        }

        /// <summary>
        /// Clears any earlier hold and arms the timer; a speed action still active from that hold
        /// is stopped after the lock is released.
        /// </summary>
        private void StartPress(ActionKeys action)
        {
            ActionKeys previousSpeedAction;
            lock (_sync)
            {
                previousSpeedAction = _activeHoldSpeedAction;
                _heldAction = ActionKeys.None;
                _activeHoldSpeedAction = ActionKeys.None;
                _pendingAction = action;
                _holdTimer.Change(HoldTier1Threshold, Timeout.InfiniteTimeSpan);
            }

            if (previousSpeedAction != ActionKeys.None)
            {
                StopHold(previousSpeedAction);
            }
        }

        private bool ExecuteRelease(ActionKeys action)
        {
            bool wasHeld;
            ActionKeys shortPressAction = ActionKeys.None;
            ActionKeys speedActionToStop = ActionKeys.None;

            lock (_sync)
            {
                // Disarming and clearing state together means a tick already queued on the
                // dispatcher finds nothing to promote.
                _holdTimer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
                wasHeld = _heldAction == action;
                if (wasHeld)
                {
                    speedActionToStop = _activeHoldSpeedAction;
                    _heldAction = ActionKeys.None;
                    _activeHoldSpeedAction = ActionKeys.None;
                }
                else if (_pendingAction == action)
                {
                    _pendingAction = ActionKeys.None;
                    shortPressAction = GetShortPressAction(action);
                }
                else
                {
                    // A key-up matching neither the held nor the pending key is swallowed but
                    // still reported as handled.
                    return true;
                }
            }

            if (wasHeld)
            {
                StopHold(speedActionToStop);
            }
            else
            {
                _appActionService.Execute(shortPressAction, HotKey.None);
            }

            return true;
        }

        private void OnHoldTimerElapsed(object? state)
        {
            // Hands the tick to the dispatcher so the state change and the resulting action run
            // there, not on the timer's callback thread.
            _dispatcher.BeginInvoke(ApplyHoldTimerElapsed);
        }

        private void ApplyHoldTimerElapsed()
        {
            ActionKeys speedActionToExecute = ActionKeys.None;
            lock (_sync)
            {
                // First tick promotes the pending key; for example, holding Faster 300 ms starts
                // Forward2X and rearms for 1700 ms, so Forward4X follows at 2000 ms after
                // key-down.
                if (_pendingAction != ActionKeys.None)
                {
                    _heldAction = _pendingAction;
                    _pendingAction = ActionKeys.None;
                    _activeHoldSpeedAction = GetHoldSpeedAction(_heldAction, 1);
                    if (SupportsHoldTier2(_heldAction))
                    {
                        _holdTimer.Change(HoldTier2Threshold - HoldTier1Threshold, Timeout.InfiniteTimeSpan);
                    }
                    else
                    {
                        _holdTimer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
                    }

                    speedActionToExecute = _activeHoldSpeedAction;
                }
                else if (_heldAction != ActionKeys.None && IsTier1HoldSpeed(_activeHoldSpeedAction))
                {
                    _activeHoldSpeedAction = GetHoldSpeedAction(_heldAction, 2);
                    _holdTimer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
                    speedActionToExecute = _activeHoldSpeedAction;
                }
            }

            if (speedActionToExecute != ActionKeys.None)
            {
                // Runs outside the lock so the action cannot block input or timer handling.
                _appActionService.Execute(speedActionToExecute, HotKey.None);
            }
        }

        private void StopHold(ActionKeys speedAction)
        {
            if (speedAction == ActionKeys.None)
            {
                return;
            }

            // Sending the same speed action with a key-up hotkey is what ends it.
            _appActionService.Execute(speedAction, HotKey.None.WithKeyUp());
        }

        private static ActionKeys GetShortPressAction(ActionKeys action)
        {
            return action switch
            {
                ActionKeys.HandPickPresentationFastBackward => ActionKeys.Rewind,
                ActionKeys.HandPickPresentationFaster => ActionKeys.Forward,
                ActionKeys.HandPickPresentationSlower => ActionKeys.PlayOrPause,
                _ => ActionKeys.None
            };
        }

        /// <summary>
        /// Slower has no tier 2, so asking for it yields None.
        /// </summary>
        private static ActionKeys GetHoldSpeedAction(ActionKeys presentationAction, int tier)
        {
            return presentationAction switch
            {
                ActionKeys.HandPickPresentationFastBackward => tier == 1 ? ActionKeys.FastBackward : ActionKeys.FastBackward2X,
                ActionKeys.HandPickPresentationFaster => tier == 1 ? ActionKeys.Forward2X : ActionKeys.Forward4X,
                ActionKeys.HandPickPresentationSlower => tier == 1 ? ActionKeys.FrameForward : ActionKeys.None,
                _ => ActionKeys.None
            };
        }

        private static bool SupportsHoldTier2(ActionKeys presentationAction)
        {
            return presentationAction is ActionKeys.HandPickPresentationFastBackward or ActionKeys.HandPickPresentationFaster;
        }

        private static bool IsTier1HoldSpeed(ActionKeys speedAction)
        {
            return speedAction is ActionKeys.Forward2X or ActionKeys.FastBackward;
        }
    }
}
