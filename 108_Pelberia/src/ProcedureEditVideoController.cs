/*
 * Puts the VideoViewer on the same object into procedure mode while the procedure builder is in
 * Edit mode and takes it out otherwise. The check reruns on each ProcedureMode change once Awake's
 * await has subscribed it.
 */
using Pelberia.Common.Procedures;
using Synergy.StateManager;
using UnityEngine;
using BelvoTo.ContentSystem.Viewers;

[RequireComponent(typeof(VideoViewer))]
public class ProcedureEditVideoController : MonoBehaviour
{
    private ProcedureManagerState _procedureState;
    private VideoViewer _videoViewer;

    private async void Awake()
    {
        _videoViewer = GetComponent<VideoViewer>();
        _procedureState = await SynergyStateManager.GetSingletonAsync<ProcedureManagerState>(this);
        SynergyStateManager.Subscribe<ProcedureEditVideoController>(this, OnEditorStateChanged, _procedureState.ProcedureMode);
    }

    private void OnEditorStateChanged()
    {
        _videoViewer.SetProcedureMode(_procedureState.ProcedureMode.Value == ProcedureManagerState.Mode.Edit);
    }
}
