/*
 * On enable, waits for the user and platform state singletons, then decides how the debug menu
 * canvas is shown. While the connection is in a transitional state, it becomes a screen-space
 * overlay detached from any parent. Otherwise it switches to world space and is parented under the
 * active iPhone or 2D UI object. It then takes the local position and scale set in the inspector
 * for that platform. The choice is made once per enable, so a later state change has no effect
 * until the object is re-enabled.
 */
using System;
using Synergy.StateManager;
using UnityEngine;
using Synergy.SynergyAppState;

public class DebugMenuScreenspaeParenter : MonoBehaviour
{
    private SynergyUserState _userState;
    private PlatformState _platformState;

    private Transform _menuParent;
    
    [Header("2D Settings")]
    [SerializeField] Vector3 _2DParentedPos;
    [SerializeField] private Vector3 _2DParentedSize;
    
    [Header("Iphone Settings")]
    [SerializeField] Vector3 _iphoneParentedPos;
    [SerializeField] private Vector3 _iPhoneParentedSize;

    
    [Header("References")]
    [SerializeField] private Canvas _canvas;

    private Vector3 _usedPos;
    private Vector3 _usedSize;

    private async void OnEnable()
    {
        _userState = await SynergyStateManager.GetSingletonAsync<SynergyUserState>(this);
        _platformState = await SynergyStateManager.GetSingletonAsync<PlatformState>(this);

        // These four states count as transitional; any other connection state takes the
        // world-space branch below.
        if (_userState.ConnectionState == SynergyUserState.NetworkState.Connecting ||
            _userState.ConnectionState == SynergyUserState.NetworkState.Disconnecting ||
            _userState.ConnectionState == SynergyUserState.NetworkState.SceneLoading ||
            _userState.ConnectionState == SynergyUserState.NetworkState.SceneUnloading)
        {
            // An overlay canvas draws over the screen regardless of its transform, so detaching to
            // the scene root keeps it from following any UI parent.
            _canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            transform.SetParent(null);
        }
        else
        {
            _canvas.renderMode = RenderMode.WorldSpace;
            
            if (_platformState.IsIphone)
            {
                // If no matching object is found, _menuParent keeps whatever it held before, which
                // is null on the first enable, so the SetParent below moves the menu to the scene
                // root.
                if (FindObjectOfType<ActiveUIIphone>() != null)
                {
                    _menuParent = FindObjectOfType<ActiveUIIphone>().transform;
                }
                
                _usedPos = _iphoneParentedPos;
                _usedSize = _iPhoneParentedSize;
            }
            else
            {
                if (FindObjectOfType<ActiveUI2D>() != null)
                {
                    _menuParent = FindObjectOfType<ActiveUI2D>().transform;
                }

                _usedPos = _2DParentedPos;
                _usedSize = _2DParentedSize;
            }
            
            this.transform.SetParent(_menuParent);
            
            // These are local values, so they only place the menu correctly after the SetParent
            // above has run.
            this.transform.localPosition = _usedPos;
            this.transform.localScale = _usedSize;
        }
    }
}
