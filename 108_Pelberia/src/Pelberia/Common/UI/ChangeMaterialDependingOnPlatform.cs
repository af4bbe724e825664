/*
 * Picks the renderer's shared material once at startup from the platform state: the standalone
 * material on 2D platforms, the VR material otherwise.
 */
using System;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;

namespace Pelberia.Common.UI
{
    /// <summary>
    /// Changes the material depending on platform
    /// </summary>
    [RequireComponent(typeof(Renderer))]
    public class ChangeMaterialDependingOnPlatform : MonoBehaviour
    {
        [SerializeField] 
        private Material _standalonePlatformMaterial;

        [SerializeField] 
        private Material _vrPlatformMaterial;

        /// <summary>
        /// Because Awake is async void, the swap happens only after the platform state resolves,
        /// possibly frames later; until then the scene material stays.
        /// </summary>
        private async void Awake()
        {
            PlatformState platformState = await SynergyStateManager.GetSingletonAsync<PlatformState>(this);
            var meshRenderer = GetComponent<Renderer>();
            
            if (platformState.Is2dPlatform)
            {
                meshRenderer.sharedMaterial = _standalonePlatformMaterial;
            }
            else
            {
                meshRenderer.sharedMaterial = _vrPlatformMaterial;
            }
        }
    }
}
