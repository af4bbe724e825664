/*
 * Editor-only setup component, marked to run in edit mode, that holds a serialized vsync flag and
 * exposes the player-prefs key for the selected device scene.
 */
using BelvoTo.UiKeyboard;
using UnityEngine;
using UnityEngine.XR;
using Input = UnityEngine.Input;
using Pelberia.Common.RemoteSupport;
using Pelberia.Common.VoiceGuidance;
using Synergy.Modules.PopupSystem;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using BelvoTo.ContentSystem;
using BelvoTo.CSharpUtil;
using BelvoTo.ModelImportExport;
using BelvoTo.VRVoiceConnector;
using BelvoTo.XRCore;
using UnityEngine.UI;
using BelvoTo.InternalBackend.Analytics;
using BelvoTo.Utilities;


namespace Pelberia.Common.Setup.Editor
{
    /// <summary>
    /// Setup Loader only for editor PlayMode.
    /// </summary>
    [ExecuteInEditMode]
    public class EditorVRSetupLoader : MonoBehaviour
    {
        public static string SelectedImplementDeviceScenePrefKey
        {
            get
            {
                // Hashing the data path makes the key differ between project folders on the same
                // machine, so each copy keeps its own selection.
                return $"SynergyXR.SelectedImplementDeviceScene.{Application.dataPath.GetHashCode()}";
            }
        }

        [SerializeField] private bool _enforceVsyncInEditor;
    }
}
