/*
 * Writes a log line naming this object each time the component is enabled or disabled.
 */
using UnityEngine;

public class OnEnableDisableLogger : MonoBehaviour
{
    private void OnEnable() {
        Debug.Log($"EnableDisableLogger {name} enabled");
    }
    private void OnDisable() {
        Debug.Log($"EnableDisableLogger {name} disabled");
    }
}
