/*
 * Shows or hides groups of scene objects depending on the platform. Awake registers a callback
 * with the platform setup. When the callback runs, each container's objects are activated only if
 * the container's EnableType equals the reported PlatformType.
 */
using Pelberia.Common.Setup;
using Synergy.SynergyAppState;
using System;
using UnityEngine;
using UnityEngine.Serialization;

public class PlatformDependentContentChanger : MonoBehaviour {

    [SerializeField] private ContentEnableContainer[] _behaviours;

    private void Awake() {
        PlatformSpecificSetup.RunWhenPlatformReady(OnPlatformSpecified);
    }

    private void OnPlatformSpecified(PlatformSpecificSetup obj) {
        foreach (ContentEnableContainer enableContainer in _behaviours) {
            // Every listed object is set either way, so a group meant for another platform is
            // hidden even if it starts active.
            bool shouldBeActive = enableContainer.EnableType == obj.PlatformType; 
            foreach (GameObject enableObject in enableContainer.EnableObjects) {
                enableObject.SetActive(shouldBeActive);
            }
        }
    }

    [Serializable]
    public class ContentEnableContainer {
        public PlatformState.Type EnableType;
        public GameObject[] EnableObjects;
    }

}
