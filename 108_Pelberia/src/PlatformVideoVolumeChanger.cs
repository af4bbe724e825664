/*
 * Sets a video controller's volume from a per-platform percentage whenever the component is
 * enabled. GetPlatformVolume picks the field that matches the platform type reported by the setup
 * singleton and turns it into a fraction.
 */
using Pelberia.Common.Setup;
using UnityEngine;
using BelvoTo.ContentSystem.Viewers;

public class PlatformVideoVolumeChanger : MonoBehaviour
{
    [Header("Player")]
    [SerializeField] private AbstractVideoController _videoController;

    [Header("Volume (In percent)")]
    [Range(0, 200)]
    [SerializeField] private float pcVolume;
    [Range(0, 200)]
    [SerializeField] private float macVolume;
    [Range(0, 200)]
    [SerializeField] private float iOSVolume;
    [Range(0, 200)]
    [SerializeField] private float vrVolume;
    [Range(0, 200)]
    [SerializeField] private float defaultVolume;

    /// <summary>
    /// Runs on every enable, so turning the object off and on again reapplies the platform volume.
    /// </summary>
    private void OnEnable()
    {
        //Get Platform Volume:
        float vol = GetPlatformVolume();

        //Assign to videoController:
        _videoController.Volume = vol;
    }
    public float GetPlatformVolume()
    {
        float vol = defaultVolume;
        // Any platform type without its own case keeps defaultVolume.
        switch (PlatformSpecificSetup.Instance.PlatformType)
        {
            case Synergy.SynergyAppState.PlatformState.Type.Pc:
                vol = pcVolume;
                break;

            case Synergy.SynergyAppState.PlatformState.Type.Mac:
                vol = macVolume;
                break;

            case Synergy.SynergyAppState.PlatformState.Type.IOS:
                vol = iOSVolume;
                break;

            case Synergy.SynergyAppState.PlatformState.Type.VR:
                vol = vrVolume;
                break;
        }
        // Converts percent to fraction: a pcVolume of 150 gives 1.5, so the 0–200 slider range
        // maps to 0 to 2.
        vol /= 100;
        return vol;
    }
}
