/*
 * Switches on a list of UI objects when the procedure manager is in edit mode, unless a child
 * content edit menu shows a slide. Start awaits the procedure manager state and then subscribes to
 * its mode, so InProcedureEditor runs again on each mode change.
 */
using System.Collections.Generic;
using Pelberia.Common.Procedures;
using Synergy.StateManager;
using UnityEngine;
using BelvoTo.ContentSystem.UI;

public class ProcedureEditorUIToggler : MonoBehaviour
{
    [SerializeField] private List<GameObject> _turnOnIfEditor = new List<GameObject>();

    private ProcedureManagerState _procedureManagerState;
    async void Start()
    {
        // The state has to be resolved before subscribing, because the callback reads its mode.
        _procedureManagerState= await SynergyStateManager.GetSingletonAsync<ProcedureManagerState>(this);
        SynergyStateManager.Subscribe<ProcedureEditorUIToggler>(this,
                                                                InProcedureEditor,
                                                                _procedureManagerState.ProcedureMode);
    }

    private void OnDestroy()
    {
        SynergyStateManager.Unsubscribe<ProcedureEditorUIToggler>(this, InProcedureEditor);
    }
    private void InProcedureEditor()
    {
        ContentEditMenu menu = GetComponentInChildren<ContentEditMenu>();
        var inEditMode = _procedureManagerState.ProcedureMode.Value == ProcedureManagerState.Mode.Edit;

        bool isSlide = false;
        // With no child menu, isSlide stays false and the objects are treated as non-slide
        // content.
        if (menu != null)
        {
            isSlide = menu.ViewerRoot.MediaType == BelvoTo.ContentSystem.ContentType.Slide;
        }
        // Objects are only switched on here; leaving edit mode does not switch them off.
        if (inEditMode && !isSlide)
        {
            foreach (var uiElement in _turnOnIfEditor)
            {
                uiElement.SetActive(true);
            }
        }
    }
}
