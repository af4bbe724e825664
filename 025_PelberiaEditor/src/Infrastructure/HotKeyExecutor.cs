using System;
using Pelberia.Client.Skia.Services;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Interfaces;

namespace Pelberia.Editor.Infrastructure
{
    /// <summary>
    /// Keeps at most one press-and-hold hotkey in progress between calls. System actions take
    /// priority over user actions.
    /// </summary>
    public class HotKeyExecutor
    {
        public delegate bool HandleHotKeyDelegate(ActionKeys action, HotKey hotkey);

        private readonly IAppActionService _appActionService;
        private HotKey _executingHotKey;

        public HotKeyExecutor(IAppActionService appActionService)
        {
            _appActionService = appActionService ?? throw new ArgumentNullException(nameof(appActionService));
        }

        /// <summary>
        /// Based on hotkey passed in it will determine if we need to execute anything
        /// </summary>
        public HotKeyExecutionResult Execute(HotKey hotkey, HandleHotKeyDelegate handleCallback)
        {
            if (hotkey == Key.None)
            {
                return HotKeyExecutionResult.None;
            }

            // The system mapping is tried first. A None result, either from the lookup or from
            // handling, falls through to the user mapping.
            var action = _appActionService.GetSystemActionKey(hotkey);
            if (action != ActionKeys.None || !_executingHotKey.IsNone)
            {
                // Attempt to handle the system actions
                var result = HandleAction(
                    hotkey,
                    handleCallback,
                    action,
                    (currentHotKey) => _appActionService.GetSystemActionKey(currentHotKey));

                // Only if the result handled by the system (or we've got to the end)
                if (result != HotKeyExecutionResult.None)
                {
                    return result;
                }
            }

            // If the system actions are not executed, try the user one
            var userAction = _appActionService.GetUserActionKey(hotkey);
            // This also runs when a system action existed but the callback did not handle it.
            return HandleAction(
                hotkey,
                handleCallback,
                userAction,
                currentHotKey => _appActionService.GetUserActionKey(currentHotKey));
        }

        private HotKeyExecutionResult HandleAction(
            HotKey hotkey,
            HandleHotKeyDelegate handleCallback,
            ActionKeys action,
            Func<HotKey, ActionKeys> actionKeyGetter)
        {
            // Stays null unless a held combination is being completed. In that case Finished is
            // forced and overrides the callback's result.
            HotKeyExecutionResult? result = null;

            // Handle the End of the special combination (FAKE hotkey only)
            if (action == ActionKeys.None && !_executingHotKey.IsNone && hotkey.IsKeyDown)
            {
                // Create the hotkey when the combination is complete
                var finalHotKey = new HotKey(
                    _executingHotKey.Modifiers,
                    _executingHotKey.Key,
                    true,
                    false,
                    _executingHotKey.AllPressedKeys);

                // Find the new action now - we don't know what the result will be until the button is released
                action = actionKeyGetter(finalHotKey);

                // Used by the press and hold releases below
                hotkey = finalHotKey;

                // Always fake this result here so Finished is returned even though we haven't turned off the 2nd HotKey yet
                result = HotKeyExecutionResult.Finished;
            }

            // Key-up, auto-repeat and fake events pass only for actions that opt in to them.
            // Anything else is ignored without calling the callback.
            if (hotkey.IsKeyUp && !action.IsOnKeyUp() ||
                hotkey.IsRepeat && !action.IsRepeatable() ||
                hotkey.IsFake && !action.IsPressAndHold())
            {
                return HotKeyExecutionResult.None;
            }

            HotKeyExecutionResult actionResult;
            // A null callback or a false return counts as unhandled, and the remembered hotkey is
            // left as it was.
            if (!(handleCallback?.Invoke(action, hotkey) ?? false))
            {
                actionResult = HotKeyExecutionResult.None;
            }
            else if (action.IsPressAndHold() && hotkey.IsKeyDown)
            {
                // A handled press-and-hold key-down is remembered so that its completion can be
                // resolved on a later call.
                actionResult = HotKeyExecutionResult.Started;
                this._executingHotKey = hotkey;
            }
            else
            {
                // Any other handled event clears the remembered hotkey.
                actionResult = HotKeyExecutionResult.Finished;
                this._executingHotKey = HotKey.None;
            }

            return result ?? actionResult;
        }
    }
}
