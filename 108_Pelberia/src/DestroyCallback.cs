/*
 * Notifies subscribers with this component when it is destroyed, then clears them. The component
 * removes itself once its last subscriber unsubscribes.
 */
using System;
using UnityEngine;

public class DestroyCallback : MonoBehaviour
{
    private event Action<DestroyCallback> Callback;

    private void OnDestroy()
    {
        Callback?.Invoke(this);
        Callback = null;
    }

    public void Subscribe(Action<DestroyCallback> callback)
    {
        Callback += callback;
    }

    public void Unsubscribe(Action<DestroyCallback> callback)
    {
        Callback -= callback;
        if (Callback == null)
            Destroy(this);
    }
}
