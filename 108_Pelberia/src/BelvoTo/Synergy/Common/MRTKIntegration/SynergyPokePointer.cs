/*
 * Subclasses the toolkit's poke pointer to add an internal method that sets the pointer's parent
 * input source, so this assembly can attach it to an input source it builds itself.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;
using Microsoft.MixedReality.Toolkit.Utilities;

namespace BelvoTo.Synergy.Common.MRTKIntegration
{
    public class SynergyPokePointer : PokePointer
    {
        internal void SetInputSourceParent(IMixedRealityInputSource inputSource)
        {
            InputSourceParent = inputSource;
        }
    }
}
