/*
 * A tab button that switches the procedure editor to a fixed window mode. Its background is
 * highlighted while the editor's current window setup uses that mode. The button listener and the
 * OnWindowModeChanged subscription are added on enable and removed on disable, and the highlight
 * is refreshed immediately on enable.
 */
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Procedures;
using Pelberia.Common.Setup;
using UnityEngine;
using UnityEngine.UI;

public class JsonTab : MonoBehaviour
{
    [SerializeField] private Button _tabButton;
    [SerializeField] private GameObject _activeBackground;
    [SerializeField] public WindowSetupMode WindowMode;

    private void OnEnable()
    {
        var manager = CommonSetupScript.StaticReference.ProcedureEditor;
        _tabButton?.onClick.AddListener(OnTabButtonClicked);
        manager.OnWindowModeChanged += RefreshTabState;

        RefreshTabState();
    }

    private void OnDisable()
    {
        var manager = CommonSetupScript.StaticReference.ProcedureEditor;
        _tabButton?.onClick.RemoveListener(OnTabButtonClicked);
        manager.OnWindowModeChanged -= RefreshTabState;
    }

    private void RefreshTabState()
    {
        if (CommonSetupScript.StaticReference.ProcedureEditor.CurrentWindowSetup.Mode == WindowMode)
        {
            _activeBackground.SetActive(true);
        }
        else
        {
            _activeBackground.SetActive(false);
        }
    }

    private async void OnTabButtonClicked()
    {
        try
        {
            // The handler is async void, so any exception is caught and logged here rather than
            // reaching a caller.
            await CommonSetupScript.StaticReference.ProcedureEditor.SetWindowMode(WindowMode);
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
    }
}
