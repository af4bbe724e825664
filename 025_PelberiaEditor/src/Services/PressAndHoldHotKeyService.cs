/*
 * Routes press-and-hold hot key input for media transport triggers through the shared
 * _coordinator. Every public entry point forwards a trigger and a HotKey to _coordinator.Handle.
 * Execute passes the caller's key, and pointer or key down and up pass HotKey.None. BuildProfiles
 * supplies the table that defines what a short press and a hold do for each of five triggers.
 */
using Pelberia.Editor.Infrastructure.Services;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Client.Skia.Services;

namespace Pelberia.Editor.Services
{
    public sealed partial class PressAndHoldHotKeyService : ServiceBase, IAppActionTarget, IPressAndHoldHotKeyInteraction
    {
        #region IPressAndHoldHotKeyInteraction implementation

        public bool Execute(ActionKeys action, HotKey key) => _coordinator.Handle(action, key);

        public void PointerOrKeyDown(ActionKeys trigger) => _coordinator.Handle(trigger, HotKey.None);

        /// <summary>
        /// WithKeyUp marks the empty key as a release, so the coordinator can tell this call apart
        /// from PointerOrKeyDown for the same trigger.
        /// </summary>
        public void PointerOrKeyUp(ActionKeys trigger) => _coordinator.Handle(trigger, HotKey.None.WithKeyUp());

        #endregion


        #region Helpers

        /// <summary>
        /// A profile names either a ShortPressAction or a ShortPressCallback. The two slow-play
        /// triggers call the playback rate toggle's methods instead of issuing an action.
        /// </summary>
        private static IReadOnlyDictionary<ActionKeys, PressAndHoldActionProfile> BuildProfiles(ISessionPlaybackRateToggle sessionPlaybackRateToggle)
        {
            // MediaStop is the only profile without a second hold tier. Its hold function returns
            // MediaPlay for tier 1 and ActionKeys.None for every other tier, so tier 2 gives None.
            return new Dictionary<ActionKeys, PressAndHoldActionProfile>
            {
                [ActionKeys.MediaRewind] = new()
                {
                    Trigger = ActionKeys.MediaRewind,
                    ShortPressAction = ActionKeys.MediaSlowRewind,
                    GetHoldSpeedAction = PressAndHoldActionProfile.GetReverseHoldSpeedAction,
                    SupportsHoldTier2 = true
                },
                [ActionKeys.MediaFastForward] = new()
                {
                    Trigger = ActionKeys.MediaFastForward,
                    ShortPressAction = ActionKeys.MediaSlowFastForward,
                    GetHoldSpeedAction = PressAndHoldActionProfile.GetForwardHoldSpeedAction,
                    SupportsHoldTier2 = true
                },
                [ActionKeys.MediaStop] = new()
                {
                    Trigger = ActionKeys.MediaStop,
                    ShortPressAction = ActionKeys.TogglePlay,
                    GetHoldSpeedAction = (int tier) => tier == 1
                        ? ActionKeys.MediaPlay
                        : ActionKeys.None,
                    SupportsHoldTier2 = false
                },                
                [ActionKeys.MediaPlaySlowForward] = new()
                {
                    Trigger = ActionKeys.MediaPlaySlowForward,
                    ShortPressCallback = sessionPlaybackRateToggle.ToggleForward,
                    GetHoldSpeedAction = PressAndHoldActionProfile.GetForwardHoldSpeedAction,
                    SupportsHoldTier2 = true
                },
                [ActionKeys.MediaPlaySlowRewind] = new()
                {
                    Trigger = ActionKeys.MediaPlaySlowRewind,
                    ShortPressCallback = sessionPlaybackRateToggle.ToggleReverse,
                    GetHoldSpeedAction = PressAndHoldActionProfile.GetReverseHoldSpeedAction,
                    SupportsHoldTier2 = true
                }                
            };
        }

        #endregion
    }       
}
