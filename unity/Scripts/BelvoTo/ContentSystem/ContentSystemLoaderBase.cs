using System;
using UnityEngine;

namespace BelvoTo.ContentSystem
{
    /// <summary>
    /// Base of the loader that brings a space's content in: it tells when a space has completely loaded, and where
    /// and facing which way the player starts in it.
    /// </summary>
    public abstract class ContentSystemLoaderBase : MonoBehaviour
    {
        public event Action OnLoadingProcessComplete;

        public Vector3 playerStartPosition = Vector3.zero;
        public Vector3 playerStartLookDirection = Vector3.forward;

        /// <summary>Called by the loader when the space is in, so the listeners hear it.</summary>
        protected void LoadingProcessComplete()
        {
            OnLoadingProcessComplete?.Invoke();
        }
    }
}
