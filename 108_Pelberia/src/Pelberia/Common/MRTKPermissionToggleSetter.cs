/*
 * Logs an error naming its GameObject, with that object as context, when it wakes.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Pelberia.Common
{
    public class MRTKPermissionToggleSetter : MonoBehaviour
    {
        private void Awake()
        {
            Debug.LogError("MRTKPERMSSIONTOGGLESETTER CAN BE REMOVED? on " + this.gameObject.name, this.gameObject);
        }
    }
}
