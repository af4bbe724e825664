using System.Collections.Generic;
using UnityEngine;

namespace Synergy.StateManager
{
    /// <summary>
    /// A component of a UI prefab that reacts to state by itself once its owner hands it the
    /// state holders (InitAutoReactors over the prefab's hierarchy).
    /// </summary>
    public abstract class AutoStateReactor : MonoBehaviour
    {
        private readonly List<StateHolderBase> _stateHolders = new List<StateHolderBase>();

        protected IReadOnlyList<StateHolderBase> StateHolders => _stateHolders;

        /// <summary>
        /// Takes the state holders; returns true when this reactor was already initialised with
        /// them.
        /// </summary>
        public virtual bool Init(params StateHolderBase[] stateHolders)
        {
            bool alreadyRegistered = _stateHolders.Count == stateHolders.Length && _stateHolders.TrueForAll(h => System.Array.IndexOf(stateHolders, h) >= 0);
            _stateHolders.Clear();
            _stateHolders.AddRange(stateHolders);
            return alreadyRegistered;
        }

        /// <summary>
        /// Initialises every reactor under the root, inactive ones included.
        /// </summary>
        public static void InitAutoReactors(Transform root, params StateHolderBase[] stateHolders)
        {
            foreach (var reactor in root.GetComponentsInChildren<AutoStateReactor>(true))
            {
                reactor.Init(stateHolders);
            }
        }
    }
}
