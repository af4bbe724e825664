/*
 * Keeps a set of caller keys, one per caller that wants MRTK pointers off. The hand ray, mouse,
 * parabolic teleport and sphere pointers are set to AlwaysOff while the set is non-empty and back
 * to Default once it empties. Behavior changes only on the first disable and the last enable, so
 * callers can overlap in any order.
 */
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Teleport;
using System.Collections.Generic;
namespace BelvoTo.Synergy.Common.MRTKIntegration
{
    public static class MRTK_DisableAllPointers
    {
        private static List<string> _currentDisablers = new List<string>();

        public static void DisablePointers(string disabler)
        {
            // A key already in the set is ignored, so one caller disabling twice still needs only
            // one enable to release its hold.
            if (_currentDisablers.Contains(disabler))
            {
                return;
            }
            _currentDisablers.Add(disabler);
            if (_currentDisablers.Count == 1)
            {
                UpdatePointers();
            }
        }

        public static void EnablePointers(string enabler)
        {
            // A key that never disabled is ignored, so it cannot release another caller's hold.
            if (!_currentDisablers.Contains(enabler))
            {
                return;
            }
            _currentDisablers.Remove(enabler);
            if (_currentDisablers.Count == 0)
            {
                UpdatePointers();
            }
        }

        private static void UpdatePointers()
        {
            bool disable = _currentDisablers.Count > 0;
            PointerBehavior newPointerBehavior = disable ? PointerBehavior.AlwaysOff : PointerBehavior.Default;
            PointerUtils.SetPointerBehavior<ShellHandRayPointer>(newPointerBehavior);
            PointerUtils.SetPointerBehavior<MRTK_ImprovedSceenSpaceMousePointer>(newPointerBehavior);
            // The mouse pointer also gets a static flag that its IsInteractionEnabled checks.
            MRTK_ImprovedSceenSpaceMousePointer.SynergyDisableInteraction = disable;
            PointerUtils.SetPointerBehavior<ParabolicTeleportPointer>(newPointerBehavior);
            PointerUtils.SetPointerBehavior<SpherePointer>(newPointerBehavior);
        }
    }
}
