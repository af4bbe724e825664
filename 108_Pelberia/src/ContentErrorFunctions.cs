/*
 * Wires a serialized button so that pressing it calls the wrist menu's environment list function,
 * using a wrist menu reference fetched once in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using Pelberia.Common.Setup;

public class ContentErrorFunctions : MonoBehaviour
{
    [SerializeField] private Button _manageContentButton;

    private CommonWristMenuSetup _wristMenu;
    
    void Start()
    {
        _manageContentButton.onClick.AddListener(ManageContent);
        _wristMenu = CommonSetupScript.StaticReference.WristMenu;
    }

    void ManageContent()
    {
        _wristMenu.FunctionsOnEnvironmentListEvent();
    }
}
