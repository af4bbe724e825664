/*
 * Takes the platform-specific model-layer UI prefab from the given setup and hands it to the
 * ContentViewerSpawner on this same GameObject when Init is called.
 */
using Pelberia.Common.Setup;
using UnityEngine;
using BelvoTo.ContentSystem;

public class ModelLayerUiPlatformSetup : MonoBehaviour
{
    private PlatformSpecificSetup _platformSpecifics;
    private GameObject _modelLayerUiPrefab;
    private ContentViewerSpawner _contentViewerSpawner;
    
    internal void Init(PlatformSpecificSetup platformSpecifics)
    {
        _platformSpecifics = platformSpecifics;
        _modelLayerUiPrefab = _platformSpecifics.PlatformVersionOfModelLayerUi();
        
        SetModelLayerUi();
    }

    private void SetModelLayerUi()
    {
        // Looks only on this GameObject, so the spawner must sit beside this component for the
        // assignment to work.
        _contentViewerSpawner = gameObject.GetComponent<ContentViewerSpawner>();
        _contentViewerSpawner.ModelLayerUiPrefab = _modelLayerUiPrefab;
    }
}
